using MDDAnalysisComponent;
using MDDAnalysisComponent.Garvevex.OperationData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 009's Kronecker-matrix saturation (MDDSaturationWithKMData) on small P/T nets.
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
            var ssg = new MDDSaturationWithKMData(TestHost.Net("testdata", "mdd", file)) { Decomposition = mode };
            ssg.DisableUIInteractions();
            ssg.Run();
            Assert.Equal(states, ssg.StateSpace.Root.SolutionCount);
        }
    }
}
