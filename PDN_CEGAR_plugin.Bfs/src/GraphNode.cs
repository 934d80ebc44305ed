using System.Collections.Generic;

namespace PDN_CEGAR_plugin.Bfs
{
    /// <summary>
    /// Node for either a place or a transition. N is its index within its own dictionary, and
    /// NextNodes is keyed by target index.
    /// </summary>
    class GraphNode
    {
        /// <summary>
        /// Actual node as an index in the graph
        /// </summary>
        public int N { get; set; }

        /// <summary>
        /// Set of the following nodes in the graph
        /// </summary>
        public Dictionary<int, GraphNode> NextNodes { get; set; }

        /// <summary>
        /// Flag saying if the node has been already visited (somewhere)
        /// </summary>
        public bool Visited { get; set; }

        /// <summary>
        /// Flag saying if the node is already in some SCC
        /// </summary>
        public bool InSCC { get; set; }

        public GraphNode(int n)
        {
            N = n;
            NextNodes = new Dictionary<int, GraphNode>();
            // Visited is only ever set by DFS, so whoever runs DFS must clear it again.
            Visited = false;
            InSCC = false;
        }
    }
}
