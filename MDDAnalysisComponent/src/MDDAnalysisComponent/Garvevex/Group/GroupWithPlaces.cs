using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.Group
{
    /// <summary>
    /// Base of the groups that own a set of places: one level of the decision diagram. The local
    /// states of the level are kept by the states descriptor, every state call is passed on to it.
    /// </summary>
    public abstract class GroupWithPlaces : IGroup
    {
        private int levelNumber;
        private IStatesDescriptor statesDescriptor;
        private GroupWithPlaces lowerGroup;

        public GroupWithPlaces(int levelNumber, IStatesDescriptor statesDescriptor)
        {
            this.levelNumber = levelNumber;
            this.statesDescriptor = statesDescriptor;
        }

        /// <summary>
        /// The level of the group, 1 is the lowest.
        /// </summary>
        public int LevelNumber
        {
            get { return levelNumber; }
        }

        /// <summary>
        /// The group one level below, null on the lowest level.
        /// </summary>
        public GroupWithPlaces LowerGroup
        {
            get { return lowerGroup; }
            set { lowerGroup = value; }
        }

        /// <summary>
        /// Sorts the transitions touching the places of the group.
        /// </summary>
        protected abstract void FindTransitions();

        public virtual int GetCurrentStateId()
        {
            return statesDescriptor.GetCurrentStateId();
        }

        public virtual void RestoreState(int stateId)
        {
            statesDescriptor.RestoreState(stateId);
        }

        public virtual bool IsTransitionEnabled(TransitionNode transition)
        {
            return statesDescriptor.IsTransitionEnabled(transition);
        }

        public virtual ICollection<int> GloballyReachableStates
        {
            get { return statesDescriptor.GloballyReachableStates; }
        }

        public virtual int StatesCount
        {
            get { return statesDescriptor.StatesCount; }
        }

        public virtual IStatesDescriptor StatesDescriptor
        {
            get { return statesDescriptor; }
        }
    }
}
