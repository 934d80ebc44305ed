using PetriNetBase;

namespace AdjacencyAnalysisModule
{
    partial class AdjacencyMatrixBuilder
    {
        /// <summary>
        /// Fills the matrix from the edges of the net and its subnets: an edge from a place to a
        /// transition subtracts its weight, an edge back adds it. Inhibitor edges move no tokens.
        /// </summary>
        private void AddItemsToAdjacencyMatrix(PetriNet pn)
        {
            foreach (Element elem in pn.Elements)
            {
                Edge e = elem as Edge;
                if (e == null || e.Inhibitor)
                    continue;
                // Reference nodes are resolved to their parents, which are the ones in the dictionary.
                Node source = e.RealSource;
                Node target = e.RealTarget;
                if (source is Place && target is Transition)
                {
                    adjM.AddItem(dict[source], dict[target], (short)-e.Weight);
                }
                else if (source is Transition && target is Place)
                {
                    adjM.AddItem(dict[target], dict[source], (short)e.Weight);
                }
            }

            foreach (PetriNet subnet in pn.Subnets)
            {
                AddItemsToAdjacencyMatrix(subnet);
            }
        }
    }
}
