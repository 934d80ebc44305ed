/*
 * Checks the NuSMV model the exporter writes: the whole text for sample.pnml, and single terms for
 * rules.pnml and for the bounded self-loop. SaveToNuSMV is reached by reflection through
 * TestHost.Written, which passes a temporary file and returns what was written there.
 */
using System.Text.RegularExpressions;
using NuSMVExporterComponent;
using Xunit;

namespace Tests
{
    public class NuSMVExporterComponentTests
    {
        [Fact]
        public void SaveToNuSMV_SampleNet()
        {
            // The written text has \r\n turned into \n before the comparison.
            Assert.Equal("MODULE main\nVAR\n  m: m1;\nMODULE m1\nVAR\n  p1: 0..*;\n  p2: 0..*;\nINIT\np1=1 & p2=0\nTRANS\n( next(p1)=p1 ) & \n( next(p2)=p2 )| ( ((p1>=1)) & (next(p1) = (p1 - 1) & next(p2) = (p2 + 1))) \n",
                TestHost.Written(new NuSMVExporter(), "SaveToNuSMV", TestHost.Net("nets", "sample.pnml")).Replace("\r\n", "\n"));
        }

        [Fact]
        public void SaveToNuSMV_ReferencePlaceNotStutteredTwice()
        {
            string text = TestHost.Written(new NuSMVExporter(), "SaveToNuSMV", TestHost.Net("testdata", "export", "rules.pnml"));
            // Assert.Single fails both when the stutter term next(p1)=p1 is missing and when it
            // appears twice.
            Assert.Single(Regex.Matches(text, @"next\(p1\)=p1"));
            // The reference place's transition leaves the other places as they are.
            Assert.Contains("(p1>=1)) & (next(p1) = (p1 - 1) & next(p2) = (p2 + 0) & next(p3) = (p3 + 0))", text);
            Assert.Contains("(p3<1)", text);
        }

        [Fact]
        public void SaveToNuSMV_CapacityGuardCountsConsumedTokens()
        {
            // p1 (capacity 1) -> t1 -> p1, p2: firing keeps p1's count, so p1 = 1 may fire.
            Assert.Contains("((p1>=1) & (p1 <= 1))", TestHost.Written(new NuSMVExporter(), "SaveToNuSMV", TestHost.BoundedSelfLoop()));
        }
    }
}
