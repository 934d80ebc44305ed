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
        // waitmutex: two processes idle -> wait -> cs -> idle, cs guarded by m: 3*3 - 1 (both in cs) = 8;
        // two places per level, so enter1 (wait1, cs1 | m) skips level 3 as identity.
        [Fact]
        public void KroneckerSaturationSkipsALevelAnEventDoesNotTouch()
        {
            var ssg = new MDDSaturationWithKMData(TestHost.Net("testdata", "mdd", "waitmutex.pnml")) { Decomposition = LevelDecompositionMode.Every2 };
            ssg.DisableUIInteractions();
            ssg.Run();
            Assert.Equal(8, ssg.StateSpace.Root.SolutionCount);
        }
    }
}
