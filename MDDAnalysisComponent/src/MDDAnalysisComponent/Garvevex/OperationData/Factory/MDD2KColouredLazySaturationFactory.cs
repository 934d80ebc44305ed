/*
 * Singleton factory whose four Create calls return the lazy group, event, event group and groups
 * types through the shared coloured 2K saturation interface. The plain factory returns the
 * non-lazy types.
 */
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using System.Collections.Generic;

namespace MDDAnalysisComponent.Garvevex.OperationData.Factory
{
	public class MDD2KColouredLazySaturationFactory : IMDD2KColouredSaturationFactory
	{
		#region Fields

		private static MDD2KColouredLazySaturationFactory instance = null;

		#endregion Fields

		#region Constructors

		private MDD2KColouredLazySaturationFactory()
		{ }

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Creates the instance on first request and returns the same one afterwards. The private
		/// constructor makes this the only way to obtain it.
		/// </summary>
		public static MDD2KColouredLazySaturationFactory GetSingletonInstance()
		{
			if (instance == null)
				instance = new MDD2KColouredLazySaturationFactory();

			return instance;
		}

		/// <summary>
		/// Callers receive MDD2KColouredGroup, but the object built is the lazy group type. The
		/// event, event group and groups calls below work the same way.
		/// </summary>
		public MDD2KColouredGroup CreateGroup(int levelNumber, ColouredStatesDescriptor statesDescriptor, MDD2KColouredGroups parent)
		{
			return new MDD2KLazyColouredGroup(levelNumber, statesDescriptor, parent);
		}

		public Coloured2KEvent CreateEvent(ColouredTransition transition)
		{
			return new Coloured2KLazyEvent(transition);
		}

		public ColouredEventGroup CreateEventGroup(Coloured2KEvent pnEvent, MDD2KNode root, IList<int> affectedLevels, HashSet<Variable> variables)
		{
			return new ColouredLazyEventGroup(pnEvent, root, affectedLevels, variables);
		}

		public MDD2KColouredGroups CreateGroups()
		{
			return new MDD2KColouredLazyGroups();
		}

		#endregion Methods
	}
}
