using System.Collections.Generic;

namespace PDN_CEGAR_plugin.Bfs
{
    /// <summary>
    /// Holds places S, transitions T and border transitions X. It also serves as a DFS result
    /// holder, and then X stays empty.
    /// </summary>
    class STXtuple
    {
        /// <summary>
        /// Set of places in the SCC
        /// </summary>
        public HashSet<int> S { get; set; }

        /// <summary>
        /// Set of transitions in the SCC
        /// </summary>
        public HashSet<int> T { get; set; }

        /// <summary>
        /// Set of transitions outside the SCC which are connects with places in the SCC
        /// </summary>
        public HashSet<int> X { get; set; }


        public STXtuple()
        {
            S = new HashSet<int>();
            T = new HashSet<int>();
            X = new HashSet<int>();
        }

        /// <summary>
        /// Set order is not specified, and each item is followed by a space. Example: "[ S={0 1 }
        /// T={2 } X={} ]".
        /// </summary>
        public override string ToString()
        {
            string ret = "[ S={";

            foreach (var s in S)
            {
                ret += s + " ";
            }
            ret += "} T={";
            foreach (var t in T)
            {
                ret += t + " ";
            }
            ret += "} X={";
            foreach (var x in X)
            {
                ret += x + " ";
            }
            ret += "} ]";

            return ret;
        }
    }
}
