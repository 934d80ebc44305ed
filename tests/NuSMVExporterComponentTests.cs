using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using NuSMVExporterComponent;
using PetriNetBase;
using Xunit;

namespace Tests
{
    public class NuSMVExporterComponentTests
    {
        private static string SaveToNuSMV(PetriNet pn)
        {
            string file = Path.GetTempFileName();
            typeof(NuSMVExporter).GetMethod("SaveToNuSMV", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new NuSMVExporter(), new object[] { file, pn });
            string text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }

        [Fact]
        public void SaveToNuSMV_SampleNet()
        {
            Assert.Equal("MODULE main\nVAR\n  m: m1;\nMODULE m1\nVAR\n  p1: 0..*;\n  p2: 0..*;\nINIT\np1=1 & p2=0\nTRANS\n( next(p1)=p1 ) | \n( next(p2)=p2 )| ( ((p1>=1)) & (next(p1) = (p1 - 1) & next(p2) = (p2 + 1))) \n",
                SaveToNuSMV(TestHost.Net("nets", "sample.pnml")).Replace("\r\n", "\n"));
        }

        [Fact]
        public void SaveToNuSMV_ReferencePlaceNotStutteredTwice()
        {
            string text = SaveToNuSMV(TestHost.Net("testdata", "export", "rules.pnml"));
            Assert.Single(Regex.Matches(text, @"next\(p1\)=p1"));
            Assert.Contains("(p1>=1)) & (next(p1) = (p1 - 1))", text);
            Assert.Contains("(p3<1)", text);
        }
    }
}
