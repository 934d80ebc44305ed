using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.Group;

namespace MDDAnalysisComponent.Garvevex.StateDescriptor
{
    /// <summary>
    /// Base of the state descriptors: the places of one level, each with its index in a captured
    /// state, and the observers that follow the number of states.
    /// </summary>
    /// <typeparam name="T">The place type.</typeparam>
    public abstract class AbstractStatesDescriptor<T> : IStatesDescriptor
    {
        /// <summary>
        /// Place -> its index in a captured state. Indices follow the order the places were given
        /// in, from 0.
        /// </summary>
        protected Dictionary<T, int> placeMap = new Dictionary<T, int>();

        private List<IEdgeCountObserver> observers = new List<IEdgeCountObserver>();

        /// <summary>
        /// Creates a descriptor without places.
        /// </summary>
        public AbstractStatesDescriptor()
        {
        }

        /// <summary>
        /// Creates a descriptor for a given set of places.
        /// </summary>
        /// <param name="places"> The places of the descriptor. Cannot be null.</param>
        public AbstractStatesDescriptor(ICollection<T> places)
        {
            foreach (T place in places)
            {
                placeMap.Add(place, placeMap.Count);
            }
        }

        public ICollection<T> Places
        {
            get
            {
                return placeMap.Keys;
            }
        }

        /// <summary>
        /// The observer gets the states count every time a new state is captured.
        /// </summary>
        public void Attach(IEdgeCountObserver observer)
        {
            observers.Add(observer);
        }

        protected void NotifyAll()
        {
            foreach (IEdgeCountObserver observer in observers)
            {
                observer.SetEdgeCount(StatesCount);
            }
        }

        /// <summary>
        /// States captured before are dropped, because they were laid out for the earlier places.
        /// </summary>
        public virtual void FinishAddingPlaces()
        {
            ClearStates();
        }

        protected abstract void ClearStates();

        public abstract int GetCurrentStateId();

        public abstract void RestoreState(int stateId);

        public abstract bool IsTransitionEnabled(TransitionNode transition);

        public abstract ICollection<int> GloballyReachableStates { get; }

        public abstract int StatesCount { get; }
    }
}
