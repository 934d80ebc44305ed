/*
 * Holds an LTL formula as text, its negated normal and optimized forms, and the automaton for the
 * specification.
 */
namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    class SpecificationHolder
    {
        public string LtlExpression { get; set; }
        public string NegatedNormalForm { get; set; }
        public string OptimizedExpression { get; set; }


        public global::LtlChecker.Automata.Automaton Specification { get; set; }
    }
}
