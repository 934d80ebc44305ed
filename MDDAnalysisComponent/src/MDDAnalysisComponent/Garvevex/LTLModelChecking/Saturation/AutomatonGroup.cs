/*
 * An MDD2KGroup subtype built on an AutomatonStatesDescriptor that searches for no transitions of
 * its own. FindTransitions is empty, and every other override passes straight through to the base
 * class.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation
{
    public class AutomatonGroup : MDDAnalysisComponent.Garvevex.Group.MDD2KGroup
    {
        public AutomatonGroup(int levelNumber, AutomatonStatesDescriptor statesDescriptor, MDDAnalysisComponent.Garvevex.Groups.MDD2KGroups parent)
            : base(levelNumber, statesDescriptor, parent)
        {
        }

        /// <summary>
        /// Left empty, so this type performs no transition search of its own.
        /// </summary>
        protected override void FindTransitions()
        { }

        internal override void ClearEnabledCache()
        {
            base.ClearEnabledCache();
        }

        public override int GetCurrentStateId()
        {
            return base.GetCurrentStateId();
        }

        public override ICollection<int> GloballyReachableStates
        {
            get
            {
                return base.GloballyReachableStates;
            }
        }

        public override int StatesCount
        {
            get
            {
                return base.StatesCount;
            }
        }
    }
}
