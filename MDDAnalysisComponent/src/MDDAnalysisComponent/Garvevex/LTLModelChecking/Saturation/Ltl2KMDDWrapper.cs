using System;
using System.Collections.Generic;
using System.Linq;

using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
	/// <summary> Used to wrap a MDD2K to another MDD2K used in the Product as operator by the insert remote transition. </summary>
	public class Ltl2KMDDWrapper : MDD2K
	{
		private MDD2K innerMdd2k;
		public Ltl2KMDDWrapper(MDD2K innerMdd2k)
		{
			this.innerMdd2k = innerMdd2k;
			// Wraps the inner levels descriptor with LtlLevelsDescriptor.
			this.levelsDescriptor = new LtlLevelsDescriptor<MDD2KNode, MDD2KFactory>(innerMdd2k.LevelsDescriptor);
		}

		public override MDD2KNode NewNode(int level)
		{
			if (level == 0)
				return innerMdd2k.NewNode(0);
			else
				return innerMdd2k.NewNode(level+2);
		}

		public override bool CheckContainerConsistency()
		{
			return innerMdd2k.CheckContainerConsistency();
		}

		public override MDD2KNode CheckInKill(int _level, MDD2KNode Nu)
		{
			if (_level == 0)
				return innerMdd2k.CheckInKill(0, Nu);
			else
				return innerMdd2k.CheckInKill(_level+2, Nu);
		}

		public override void ClearCaches()
		{
			innerMdd2k.ClearCaches();
		}

		public override void ClearIntersectionCaches()
		{
			innerMdd2k.ClearIntersectionCaches();
		}

		public override void ClearNodesWithoutKilling()
		{
			innerMdd2k.ClearNodesWithoutKilling();
		}

		public override void ClearUnionCaches()
		{
			innerMdd2k.ClearUnionCaches();
		}

		public override DecisionDiagram<MDD2KNode, MDD2KFactory> Clone()
		{
			// The clone wraps a clone of the inner MDD2K, so the level mapping is preserved.
			return new Ltl2KMDDWrapper((MDD2K)innerMdd2k.Clone());
		}

		public override MDD2KNode ConvertFromMDD(MDDNode node, System.Collections.Generic.Dictionary<MDDNode, MDD2KNode> dic)
		{
			return innerMdd2k.ConvertFromMDD(node, dic);
		}

		public override MDD2KNode CopyTo(DecisionDiagram<MDD2KNode, MDD2KFactory> destMDD)
		{
			return innerMdd2k.CopyTo(destMDD);
		}

		public override void DeleteRoot(MDD2KNode root)
		{
			innerMdd2k.DeleteRoot(root);
		}

		public override void Dispose()
		{
			innerMdd2k.Dispose();
		}

		public override bool Equals(object obj)
		{
			// Equality and hashing delegate to the inner MDD2K.
			return innerMdd2k.Equals(obj);
		}

		[Obsolete("This should only exists till all proper project componenets have been copied.")]
		public override LevelNodeContainer<MDD2KNode, MDD2KFactory> GetContainer(int p)
		{
			if (p == 0)
				return innerMdd2k.GetContainer(0);
			else
				return innerMdd2k.GetContainer(p+2);
		}

		internal override MDD2KLevelNodeContainer GetContainerNative(int p)
		{
			if (p == 0)
				return innerMdd2k.GetContainerNative(0);
			else
				return innerMdd2k.GetContainerNative(p+2);
		}

		public override int GetHashCode()
		{
			return innerMdd2k.GetHashCode();
		}

		public override Guid Guid
		{
			get { return innerMdd2k.Guid; }
		}

		public override int InsertLevel()
		{
			// Converts the inner level number back into the wrapper's numbering by subtracting 2.
			return innerMdd2k.InsertLevel()-2;
		}

		/// <summary>
		/// Intersetct the given MDD2K with this MDDLocalOpenZero to update this MDD2K so that it represents
		/// the MDDLocalOpenZero minus the intersection.
		/// </summary>
		/// <param name="Q">The MDD2K to handle the intersection operation with this MDDLocalOpenZero.</param>
		/// <exception cref="AutomatonException.NotSameLevelNumberException">If this and given MDD2Ks do not have the same number of levels.</exception>
		public override void Intersect(MDD2K Q)
		{
			// Node and whole-diagram operations are forwarded without any level translation.
			innerMdd2k.Intersect(Q);
		}

		/// <summary>
		/// Intersects the supplied MDD node.
		/// </summary>
		/// <param name="Q"></param>
		public override MDD2KNode IntersectNodeLocal(MDD2KNode p, MDD2KNode q)
		{
			return innerMdd2k.IntersectNodeLocal(p, q);
		}

		public override bool IsEmpty
		{
			get { return innerMdd2k.IsEmpty; }
		}

		public override bool IsNotEmpty
		{
			get { return innerMdd2k.IsNotEmpty; }
		}

		public override void MaintainNodes()
		{
			innerMdd2k.MaintainNodes();
		}

		internal override Dictionary<MDD2KNode, MDD2KNode>.KeyCollection NodesOnLevel(int _level)
		{
			if (_level == 0)
				return innerMdd2k.NodesOnLevel(0);
			else
				return innerMdd2k.NodesOnLevel(_level+2);
		}

		public override MDD2KNode Root
		{
			get
			{
				return innerMdd2k.Root;
			}
			set
			{
				innerMdd2k.Root = value;
			}
		}

		/// <summary>
		/// Used by the initialization of variable order. Swaps two levels of the MDD2K.
		/// </summary>
		/// <param name="j">The level numbe to be swapped (-1) with level number of the one above</param>
		public override void SwapLevels(int j)
		{
			// j is shifted by 2 like the other level methods.
			if (j == 0)
				innerMdd2k.SwapLevels(0);
			else
				innerMdd2k.SwapLevels(j+2);
		}

		public override string ToString()
		{
			return innerMdd2k.ToString();
		}

		public override int TotalNodeCount
		{
			get { return innerMdd2k.TotalNodeCount; }
		}

		/// <summary>
		/// Union the given MDD2K with this MDDLocalOpenZero to update this MDD2K so that it
		/// represents the union of the two MDD2Ks.
		/// </summary>
		/// <param name="Q">Te given MDD2K to handle the union operation.</param>
		/// <exception cref="AutomatonException.NotSameLevelNumberException">FIf this MDD2K and Q MDD2K do not have the same level number.</exception>
		public override void Union(MDD2K Q)
		{
			innerMdd2k.Union(Q);
		}

		/// <summary>
		/// Union the given node p in this MDD2K with the given node q in this MDD2K.
		/// </summary>
		/// <param name="p">The first MDD2K node.</param>
		/// <param name="q">The second MDD2K node.</param>
		/// <returns>The union node of the two given nodes..</returns>
		public override MDD2KNode UnionNodeLocal(MDD2KNode p, MDD2KNode q)
		{
			return innerMdd2k.UnionNodeLocal(p, q);
		}

		[Obsolete("Use directly on the LevelsDescriptor instead, since the node has no more information encoded in itself")]
		public override MDD2KNode ZeroNode(int _level)
		{
			if (_level == 0)
				return innerMdd2k.ZeroNode(0);
			else
				return innerMdd2k.ZeroNode(_level+2);
		}
	}
}
