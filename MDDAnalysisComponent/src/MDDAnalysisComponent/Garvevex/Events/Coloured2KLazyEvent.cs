using PetriNetBase.CPN;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.Events
{
    /// <summary>
    /// Event of lazy saturation: besides the next-state relation it keeps EnableRoot, the states
    /// that enable it, as the intersection of its lazy event groups' enable roots.
    /// </summary>
    public class Coloured2KLazyEvent : Coloured2KEvent
    {
        private MDD2KNode enableRoot;

        public Coloured2KLazyEvent(ColouredTransition transition)
            : base(transition)
        {
        }

        /// <summary>
        /// Null while some event group has no enabling state yet.
        /// </summary>
        public MDD2KNode EnableRoot
        {
            get { return enableRoot; }
        }

        public override void Build(MDD2K mdd2K)
        {
            base.Build(mdd2K);
            MDD2KNode newEnableRoot = null;
            foreach (AbstractEventGroup eventGroup in EventGroups)
            {
                MDD2KNode groupEnableRoot = ((ColouredLazyEventGroup)eventGroup).EnableRoot;
                if (groupEnableRoot == null)
                {
                    newEnableRoot = null;
                    break;
                }
                newEnableRoot = newEnableRoot == null ? groupEnableRoot : mdd2K.IntersectNodeLocal(newEnableRoot, groupEnableRoot);
            }
            enableRoot = newEnableRoot;
        }
    }
}
