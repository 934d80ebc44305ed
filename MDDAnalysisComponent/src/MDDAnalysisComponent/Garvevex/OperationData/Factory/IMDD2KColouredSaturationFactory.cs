using System.Collections.Generic;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;

namespace MDDAnalysisComponent.Garvevex.OperationData.Factory
{
    /// <summary>
    /// Creator class fully supporting the MDD2K operations.
    /// </summary>
    public interface IMDD2KColouredSaturationFactory
    {
        /// <summary>
        /// Aggregates the creation of the surapping Groups.
        /// </summary>
        /// <returns>An instance of the Groups.</returns>
        MDD2KColouredGroups CreateGroups();

        /// <summary>
        /// Creates a MDD2KColoured group.
        /// </summary>
        /// <param name="levelNumber">The level one wants the
        /// group to be on.</param>
        /// <param name="statesDescriptor">The statesDescriptor.
        /// </param>
        /// <param name="parent">The parent.</param>
        /// <returns>A MDD2KColoured group.</returns>
        MDD2KColouredGroup CreateGroup(
            int levelNumber,
            ColouredStatesDescriptor statesDescriptor,
            MDD2KColouredGroups parent);

        /// <summary>
        /// Creates a Coloured2KEvent event.
        /// </summary>
        /// <param name="transition">The transition relative to the
        /// petrinet event.</param>
        /// <returns>A Coloured2KEvent Event.</returns>
        Coloured2KEvent CreateEvent(ColouredTransition transition);

        /// <summary>
        /// Creates a new event group.
        /// </summary>
        /// <param name="pnEvent"> The Coloured2KEvent </param>
        /// <param name="root">The root node where this event should
        /// start to work.</param>
        /// <param name="affectedLevels">The levels affected by
        /// this event.</param>
        /// <param name="variables">The context</param>
        /// <returns>A new coloured MDD2K event group.</returns>
        ColouredEventGroup CreateEventGroup(
            Coloured2KEvent pnEvent,
            MDD2KNode root,
            IList<int> affectedLevels,
            HashSet<Variable> variables);
    }
}
