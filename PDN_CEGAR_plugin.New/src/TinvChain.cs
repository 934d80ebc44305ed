using System.Collections;
using System.Collections.Generic;

#if BFS
namespace PDN_CEGAR_plugin.Bfs
#else
namespace PDN_CEGAR_plugin.New
#endif
{
    /// <summary>
    /// The transition sets of the T-invariants a filtered partial solution tried to put tokens on,
    /// each later set grown from the earlier ones.
    /// </summary>
    public class TinvChain : IEnumerable<HashSet<int>>
    {
        private List<HashSet<int>> invariants = new List<HashSet<int>>();

        public void Add(HashSet<int> inv)
        {
            invariants.Add(inv);
        }

        /// <summary>
        /// The set with the most transitions, or null for an empty chain.
        /// </summary>
        public HashSet<int> GetLargestInv()
        {
            HashSet<int> largest = null;
            foreach (HashSet<int> inv in invariants)
            {
                if (largest == null || inv.Count > largest.Count)
                    largest = inv;
            }
            return largest;
        }

        /// <summary>
        /// A new chain with the same sets and inv at the end; this chain is left unchanged.
        /// </summary>
        public TinvChain CloneAndAdd(HashSet<int> inv)
        {
            TinvChain chain = new TinvChain();
            chain.invariants.AddRange(invariants);
            chain.invariants.Add(inv);
            return chain;
        }

        public IEnumerator<HashSet<int>> GetEnumerator()
        {
            return invariants.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return invariants.GetEnumerator();
        }
    }
}
