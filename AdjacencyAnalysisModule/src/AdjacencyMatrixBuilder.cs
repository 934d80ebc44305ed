/*
 * Builds a short-valued adjacency matrix from a Petri net. BuildDictionary first walks the net and
 * all its subnets, numbering places and transitions separately in visit order. The matrix is then
 * sized from those counts, and AddItemsToAdjacencyMatrix is called on the same net. The ID
 * dictionaries map matrix indexes back to net elements.
 */
using System.Collections.Generic;
using System.Linq;
using PetriNetBase;


namespace AdjacencyAnalysisModule
{
    partial class AdjacencyMatrixBuilder
    {
        /// <summary>
        /// Holds the next free place ID, and after the walk the place count; it starts at 0, so a
        /// net with 3 places gets IDs 0, 1, 2 and a count of 3.
        /// </summary>
        int place;
        int transition;
        /// <summary>
        /// Maps each counted node to its index. dict.Add throws on a node seen twice, so a second
        /// BuildAdjacencyMatrix call on the same builder fails.
        /// </summary>
        Dictionary<Node, int> dict = new Dictionary<Node, int>();
        Dictionary<int, Transition> transitionIDdict = new Dictionary<int, Transition>();
        Dictionary<int, Place> placeIDdict = new Dictionary<int, Place>();

        AdjacencyMatrix<short, ShortCalculator> adjM;

        /// <summary>
        /// Filling up the dictionary with the places and transitions of the PetriNet.
        /// </summary>
        private void BuildDictionary(PetriNet pn)
        {
            foreach (Element elem in pn.Elements)
            {
                if (elem is Node)
                {
                    Node node = elem as Node;
                    // Nodes with a parent reference get no ID of their own.
                    if (node is Place && !node.HasParentReference() )
                    {
                        dict.Add(node, place);
                        placeIDdict.Add(place, node as Place);
                        place++;
                    }
                    else if (node is Transition && !node.HasParentReference())
                    {
                        dict.Add(node, transition);
                        transitionIDdict.Add(transition, node as Transition);
                        transition++;
                    }
                }
            }

            // Subnets reuse the same counters and dictionaries, so their IDs continue after the
            // parent's.
            foreach (PetriNet subcpn in pn.Subnets)
            {
                BuildDictionary(subcpn);
            }
            
        }

        /// <summary>
        /// Building the Adjacency Matrix from a PetriNet.
        /// </summary>
        public AdjacencyMatrix<short, ShortCalculator> BuildAdjacencyMatrix(PetriNet pn)
        {
            BuildDictionary(pn);
            // Places become columns and transitions rows of the matrix.
            adjM = new AdjacencyMatrix<short, ShortCalculator>(place, transition);
            AddItemsToAdjacencyMatrix(pn);
            return adjM;

        }

        /// <summary>
        /// Returns a transition dictionary
        /// </summary>
        public Dictionary<int, Transition> TransitionIDDictionary
        {
            get
            {
                return transitionIDdict;
            }
        }

        /// <summary>
        /// Returns a place dictionary
        /// </summary>
        public Dictionary<int, Place> PlaceIDDictionary
        {
            get
            {
                return placeIDdict;
            }
        }
    }
}
