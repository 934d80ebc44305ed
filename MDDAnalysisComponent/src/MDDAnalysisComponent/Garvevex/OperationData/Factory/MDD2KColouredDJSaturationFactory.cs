/*
 * Singleton factory that supplies the plain group, event, event group and groups objects for
 * coloured-net saturation on 2K MDDs. The lazy factory fills the same interface with lazy types.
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
	public class MDD2KColouredDJSaturationFactory : IMDD2KColouredSaturationFactory
	{
		#region Fields

		private static MDD2KColouredDJSaturationFactory instance = null;

		#endregion Fields

		#region Constructors

		private MDD2KColouredDJSaturationFactory()
		{ }

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Creates the instance on first request and returns the same one afterwards. The private
		/// constructor makes this the only way to obtain it.
		/// </summary>
		public static MDD2KColouredDJSaturationFactory GetSingletonInstance() 
		{
			if (instance == null)
				instance = new MDD2KColouredDJSaturationFactory();

			return instance;
		}

		/// <summary>
		/// Each Create call returns a new object, and the factory keeps no state besides the
		/// singleton.
		/// </summary>
		public MDD2KColouredGroup CreateGroup(int levelNumber, ColouredStatesDescriptor statesDescriptor, MDD2KColouredGroups parent)
		{
			return new MDD2KColouredGroup(levelNumber, statesDescriptor, parent);
		}

		public Coloured2KEvent CreateEvent(ColouredTransition transition)
		{
			return new Coloured2KEvent(transition);
		} 
		
		public ColouredEventGroup CreateEventGroup(Coloured2KEvent pnEvent, MDD2KNode root, IList<int> affectedLevels, HashSet<Variable> variables)
		{
			return new ColouredEventGroup(pnEvent, root, affectedLevels, variables);
		}

		public MDD2KColouredGroups CreateGroups()
		{
			return new MDD2KColouredGroups();
		}

		#endregion Methods
	}
}
