/*
 * Lazy variant of the coloured 2K groups: it uses the lazy saturation factory and records found
 * states only in each lazy event group's EnableRoot. UpdateEventGroup runs FindState and reports
 * whether EnableRoot changed during that search.
 */
using System.Collections.Generic;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.OperationData.Factory;
using PetriNetBase.CPN.Binding;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;

namespace MDDAnalysisComponent.Garvevex.Groups
{
    public class MDD2KColouredLazyGroups:MDD2KColouredGroups
    {
        public MDD2KColouredLazyGroups() : base(null)
        {
            this.Factory = MDD2KColouredLazySaturationFactory.GetSingletonInstance();
        }

        protected override bool UpdateEventGroup(ColouredEventGroup eventGroup, int k, int state)
        {
            ColouredLazyEventGroup eg = (ColouredLazyEventGroup)eventGroup;
            MDD2KNode oldRoot = eg.EnableRoot;
            // Buffer with one slot per affected level, filled by FindState starting at index 0.
            int k1Len = eg.AffectedLevels.Count;
            LevelStateIDPair[] oldState = new LevelStateIDPair[k1Len];
            FindState(eg, k, state, oldState, 0);
            // True only when the search replaced EnableRoot, meaning new states were recorded.
            return !(oldRoot == eg.EnableRoot);
        }

        protected override void AddANewStateTo2KMDD(ColouredEventGroup eventGroup, IList<LevelStateIDPair> oldState, ValueTokenPair[] vTPA)
        {
            ColouredLazyEventGroup eg = (ColouredLazyEventGroup)eventGroup;
            eventGroup = null;

            MDD2KNode t = mdd2K.LevelsDescriptor.TerminalONE;

            MDD2KNode y;
            // Builds one path bottom-up: the first pair lies just above TerminalONE, and each node
            // sits at even level 2*Level with its only edge at LocalStateID.
            foreach (LevelStateIDPair pair in oldState)
            {
                y = mdd2K.NewNode(pair.Level * 2);
                y[pair.LocalStateID] = t;
                t = y.ContainerNative.CheckInKill(y);
            }
            // The first state found seeds EnableRoot; later ones are unioned in.
            if (eg.EnableRoot != null)
            {
                eg.EnableRoot = mdd2K.UnionNodeLocal(eg.EnableRoot, t);
            }
            else
            {
                eg.EnableRoot = t;
            }
        }
    }
}
