/*
 * Unordered pair of node ids used as a dictionary key: the constructor stores the smaller id
 * first, so (5, 2) and (2, 5) hash and compare alike.
 */
using MDDAnalysisComponent.DecDiagPackage.Generic;

namespace MDDAnalysisComponent.Common
{
    struct SortedIdIdPair
    {
        public SortedIdIdPair(int id1, int id2)
        {
            if (id1 < id2)
            {
                this.node1Id = id1;
                this.node2Id = id2;
            }
            else
            {
                this.node1Id = id2;
                this.node2Id = id1;
            }
        }

        private int node1Id;
        private int node2Id;

        public override int GetHashCode()
        {
            // Example: ids 2 and 5 give 2*31+5 = 67.
            return node1Id * 31 + node2Id;
        }

        public override bool Equals(object obj)
        {
            // The argument must be a SortedIdIdPair, because the direct cast throws for any other
            // object.
            SortedIdIdPair toCompareTo = (SortedIdIdPair)obj;
            return toCompareTo.node1Id == this.node1Id && toCompareTo.node2Id == this.node2Id;
        }
    }
    
}
