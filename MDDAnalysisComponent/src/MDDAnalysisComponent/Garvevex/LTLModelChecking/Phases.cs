namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    /// <summary>
    /// The phases when executing the LTL MC.
    /// </summary>
    public enum Phases
    {
        /// <summary>
        /// Currently initializing.
        /// </summary>
        Initializing,

        /// <summary>
        /// Currently normalizing the LTL formula.
        /// </summary>
        NormalizeLTL,

        /// <summary>
        /// Currently creating the Buchi automaton.
        /// </summary>
        CreateAutomaton,

        /// <summary>
        /// Currently reducing the Buchi automaton.
        /// </summary>
        ReduceAutomaton,

        /// <summary>
        /// Currently generating the state space.
        /// </summary>
        StateDiscovery,

        /// <summary>
        /// Currently detecting circles.
        /// </summary>
        CircleDetection,

        /// <summary>
        /// Currently checking for accepting loops symbolically.
        /// </summary>
        SymbolicLoopCheck,

        /// <summary>
        /// Currently checking for accepting loops symbolically, the alternative way.
        /// </summary>
        SymbolicLoopCheckAlternative
    }
}
