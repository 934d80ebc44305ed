namespace MDDAnalysisComponent.DecDiagPackage.EDDPackage
{
	/// <summary>
	/// Labelled edge of an EDD: the node it leads to and the weight it adds to the path. An
	/// infinity label means the path leads nowhere; labels from int.MaxValue - 10 upward count as
	/// infinity, which leaves room for a few additions without overflow. The default value is the
	/// Null edge (no node).
	/// </summary>
	public struct EDDEdge
	{
		/// <summary>The smallest label that counts as infinity.</summary>
		const int INFINITY = int.MaxValue - 10;

		EDDNode node;
		int label;

		private EDDEdge(EDDNode node, int label)
		{
			this.node = node;
			this.label = label;
		}

		public EDDNode Node
		{
			get { return node; }
		}

		public int Label
		{
			get { return label; }
		}

		/// <summary>True for the edge without a node, used as "no result" by the caches.</summary>
		public bool IsNull
		{
			get { return node == null; }
		}

		public bool IsInfinityLabelled
		{
			get { return label >= INFINITY; }
		}

		public static EDDEdge Null
		{
			get { return new EDDEdge(); }
		}

		/// <summary>Infinity-labelled edge to node (typically a zero node).</summary>
		public static EDDEdge GetInstance(EDDNode node)
		{
			return new EDDEdge(node, INFINITY);
		}

		public static EDDEdge GetInstance(EDDNode node, int label)
		{
			// An edge to a zero node leads to no state, whatever weight it was given.
			return new EDDEdge(node, node != null && node.IsZeroNode ? INFINITY : label);
		}

		/// <summary>
		/// Saturating addition: infinity stays infinity, and a sum that reaches the infinity range
		/// becomes infinity. Example: AddLabels(3, 4) is 7, AddLabels(int.MaxValue - 10, 1) is
		/// infinity.
		/// </summary>
		public static int AddLabels(int label1, int label2)
		{
			if (label1 >= INFINITY || label2 >= INFINITY)
				return INFINITY;
			long sum = (long)label1 + label2;
			if (sum >= INFINITY)
				return INFINITY;
			return (int)sum;
		}

		/// <summary>
		/// Node id in the high 32 bits and the label in the low 32 bits, used as a cache key.
		/// An infinity-labelled edge is written as the same value whatever its node.
		/// </summary>
		public long GetRepresentingLong()
		{
			int nodeId = node == null || IsInfinityLabelled ? 0 : node.Id;
			int lab = IsInfinityLabelled ? INFINITY : label;
			return ((long)nodeId << 32) | (uint)lab;
		}

		/// <summary>
		/// Same node and same label; all infinity labels are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is EDDEdge))
				return false;
			EDDEdge other = (EDDEdge)obj;
			if (IsInfinityLabelled || other.IsInfinityLabelled)
				return IsInfinityLabelled && other.IsInfinityLabelled;
			return node == other.node && label == other.label;
		}

		public override int GetHashCode()
		{
			return GetRepresentingLong().GetHashCode();
		}
	}
}
