namespace MDDAnalysisComponent.Garvevex.Group
{
    /// <summary>
    /// Encodes activity of a place/group and the activity matrix associated with it. 
    /// Place or group refers to e.g. an event/transition, or the set of places etc.
    /// used to represent a column of matrices that are K^J . J represents the 
    /// states of all other places.
    /// </summary>
    public class KroeneckerItem
    {
        int _fromstate;
        int _tostate;

        public int FromState
        {
            get { return _fromstate; }
        }

        public int ToState
        {
            get { return _tostate; }
        }

        /// <summary>
        /// The pair is fixed at construction, because neither state has a setter.
        /// </summary>
        public KroeneckerItem(int fromState, int toState)
        {
            _fromstate = fromState;
            _tostate = toState;
        }
    }
}
