using System;
using MDDAnalysisComponent;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Groups;
using PetriNetBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 009's Kronecker-matrix saturation (KMGroups, MDDCommonSaturationKMAlgorithms) on small P/T nets.
    /// </summary>
    public class MDDKroneckerTests
    {
        // ring: 2 tokens over 3 places in a cycle, C(4,2) = 6 markings; one place per level.
        // waitmutex: two processes idle -> wait -> cs -> idle, cs guarded by m: 3*3 - 1 (both in cs) = 8;
        // two places per level, so enter1 (wait1, cs1 | m) skips level 3 as identity.
        [Theory]
        [InlineData("ring.pnml", LevelDecompositionMode.Every1, 6)]
        [InlineData("waitmutex.pnml", LevelDecompositionMode.Every2, 8)]
        public void KroneckerSaturationCountsTheReachableStates(string file, LevelDecompositionMode mode, long states)
        {
            PetriNet net = TestHost.Net("testdata", "mdd", file);
            Assert.Equal(states, GenerateStateSpace(net, mode).Root.SolutionCount);
        }

        /// <summary>
        /// The steps of MDDSaturationWithKMData.Run/GenerateStateSpace (that class does not build yet):
        /// each level is seeded with local state 0 over the saturated level below, then saturated.
        /// </summary>
        private static MDD GenerateStateSpace(PetriNet net, LevelDecompositionMode mode)
        {
            net.ResetNet();
            var groups = new KMGroups();
            groups.CreateGroups(net, mode, null);
            var levels = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = levels;
            var mdd = new MDD(levels);

            Type type = typeof(KMGroups).Assembly.GetType("MDDAnalysisComponent.Garvevex.OperationData.MDDCommonSaturationKMAlgorithms");
            object com = Activator.CreateInstance(type, groups);
            var saturate = type.GetMethod("Saturate", new[] { typeof(MDD), typeof(int), typeof(MDDNode), typeof(Transposed) });
            groups.CreateEvents();

            MDDNode child = levels.TerminalONE;
            for (int i = 1; i < levels.LevelCount; i++)
            {
                groups.Confirm(i, 0);
                MDDNode node = mdd.NewNode(i);
                node[0] = child;
                saturate.Invoke(com, new object[] { mdd, i, node, Transposed.No });
                child = mdd.CheckInKill(i, node);
            }
            groups.DeleteUnconfirmedKroeneckerItems();
            mdd.Root = child;
            return mdd;
        }
    }
}
