/*
 * Holds a coloured event and a global binding as one pair. Both properties are set only by the
 * constructor. FromTuple builds a pair from a Tuple's Item1 and Item2, in that order.
 */
using MDDAnalysisComponent.Garvevex.Events;
using PetriNetBase.CPN.Binding;

namespace MDDAnalysisComponent.Garvevex.OperationData.ShortestPath {
    public class ColouredEventBindingPair {
        public IColouredEvent ColouredEvent { get; private set; }
        public GlobalBinding Binding { get; private set; }

        public ColouredEventBindingPair(IColouredEvent colouredEvent, GlobalBinding binding) {
            ColouredEvent = colouredEvent;
            Binding = binding;
        }

        public static ColouredEventBindingPair FromTuple(System.Tuple<IColouredEvent, GlobalBinding> tuple) {
            return new ColouredEventBindingPair(tuple.Item1, tuple.Item2);
        }

    }
}
