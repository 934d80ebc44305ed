/*
 * A numbered vertex of Graph whose NextNodes maps successor numbers to nodes; GetSourceSCCs sets
 * and clears its Visited and InSCC flags.
 */
using System.Collections.Generic;

namespace PDN_CEGAR_plugin.New
{
    class GraphNode
    {
        public int N { get; set; }

        public Dictionary<int, GraphNode> NextNodes { get; set; }

        public bool Visited { get; set; }

        public bool InSCC { get; set; }

        public GraphNode(int n)
        {
            N = n;
            NextNodes = new Dictionary<int, GraphNode>();
            Visited = false;
            InSCC = false;
        }
    }
}
