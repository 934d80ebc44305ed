/*
 * Checks the SAL text the exporter writes: the whole module for sample.pnml, the inhibitor guard
 * for rules.pnml and the capacity guard for the bounded self-loop.
 */
using System.IO;
using SALExporterComponent;
using Xunit;

namespace Tests
{
    public class SALExporterComponentTests
    {
        [Fact]
        public void SaveToSAL_SampleNet()
        {
            string file = Path.Combine(Path.GetTempPath(), "net.sal");
            // SaveToSAL takes the output path first, then the net; the file is read back below and
            // deleted afterwards.
            TestHost.Call(new SALExporter(), "SaveToSAL", file, TestHost.Net("nets", "sample.pnml"));
            Assert.Equal("net: CONTEXT = \nBEGIN\nmain: MODULE =\nBEGIN\nLOCAL p1: [0..*]\nLOCAL p2: [0..*]\nINITIALIZATION\n    p1 = 1;\n    p2 = 0;\nTRANSITION\n[\n    %t1\n"
                + "    p1>=1 --> p1' = p1 - 1; p2' = p2 + 1; \n]\nEND;\n\n% kifejez?sek helye\n%teszt: THEOREM main |- EF(P1s = 25);\nEND\n",
                File.ReadAllText(file).Replace("\r\n", "\n"));
            File.Delete(file);
        }

        [Fact]
        public void SaveToSAL_InhibitorGuardBlocksAtWeight()
        {
            // rules.pnml must yield the same p3<1 term that the NuSMV test expects.
            Assert.Contains("p3<1", TestHost.Written(new SALExporter(), "SaveToSAL", TestHost.Net("testdata", "export", "rules.pnml")));
        }

        [Fact]
        public void SaveToSAL_CapacityGuardCountsConsumedTokens()
        {
            // p1 (capacity 1) -> t1 -> p1, p2: firing keeps p1's count, so p1 = 1 may fire.
            Assert.Contains("p1>=1 AND p1 <= 1 -->", TestHost.Written(new SALExporter(), "SaveToSAL", TestHost.BoundedSelfLoop()));
        }
    }
}
