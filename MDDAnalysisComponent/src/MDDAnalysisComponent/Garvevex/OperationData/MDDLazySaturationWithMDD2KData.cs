/*
 * Runs saturation for coloured Petri nets with lazily built next-state relations. Before each
 * firing, the level's group updates its next-state for the event, and then the base firing runs.
 */
using System;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using PetriNetBase;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent.Garvevex.OperationData
{
    public class MDDLazySaturationWithMDD2KData : MDDSaturationWithMDD2KData
    {
        private MDD2KColouredLazyGroups Groups
        {
            // A direct cast, so it throws InvalidCastException if the groups object is of another
            // type.
            get { return (MDD2KColouredLazyGroups)MDD2KGroups; }
        }

        public MDDLazySaturationWithMDD2KData(PetriNet petriNet)
            : base(petriNet)
        {
            // isColoured is read after the base constructor has finished running.
            if (!isColoured)
            {
                throw new ArgumentException("The lazy saturation is not applicable for uncoloured Petri nets.");
            }
            // Replaces whatever factory the base constructor set.
            factory =
                MDD2KColouredLazySaturationFactory.GetSingletonInstance();
        }

        protected override bool SatFire(
            MDD mdd, int k, MDDNode Np,
            Abstract2KEvent e, Transposed transposedKroenecker)
        {
            MDD2KGroup g = Groups.GetMDD2KGroup(k);
            ((MDD2KLazyColouredGroup)g).UpdateNextstate(Np,
                ((Coloured2KLazyEvent)e).EnableRoot,
                (Coloured2KLazyEvent)e, Groups, e.Root);
            return base.SatFire(mdd, k, Np, e, transposedKroenecker);
        }
    }
}
