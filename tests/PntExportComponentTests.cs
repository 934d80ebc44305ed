using System;
using System.IO;
using System.Reflection;
using PetriNetBase;
using PntExportComponent;
using Xunit;

namespace Tests
{
    public class PntExportComponentTests
    {
        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;

        private static string SaveToPnt(PntExport export, PetriNet pn)
        {
            string file = Path.GetTempFileName();
            typeof(PntExport).GetMethod("SaveToPnt", Flags).Invoke(export, new object[] { file, pn });
            string text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }

        [Fact]
        public void SaveToPnt_SampleNet()
        {
            string n = Environment.NewLine;
            Assert.Equal("P   M   PRE,POST  NETZ 1:net             " + n + "  0 1    , 1" + n + "  1 0    1" + n + "@" + n
                + "place nr.             name capacity time" + n + "       0: p1                    oo    0" + n + "       1: p2                    oo    0" + n + "@" + n
                + "trans nr.             name priority time" + n + "       1: t1                    100    0" + n + "@" + n,
                SaveToPnt(new PntExport(), TestHost.Net("nets", "sample.pnml")));
        }

        [Fact]
        public void SaveToPnt_WeightsReferencesWarnings_ResetByNextExport()
        {
            PntExport export = new PntExport();
            string text = SaveToPnt(export, TestHost.Net("testdata", "export", "rules.pnml"));
            // p1 feeds t1 with weight 2 and t2 through its reference; the inhibitor arc from p3 is left out
            Assert.Contains("  0 2    , 1:2 2" + Environment.NewLine + "  1 0    1" + Environment.NewLine + "  2 0    " + Environment.NewLine + "@", text);
            Assert.True((bool)typeof(PntExport).GetField("inhibitorWarning", Flags).GetValue(export));
            Assert.True((bool)typeof(PntExport).GetField("distributionWarning", Flags).GetValue(export));

            // the next export (dialog cancelled) starts without the old warnings
            TestHost.WithDialogsClosed(() => export.Analyze(TestHost.Net("nets", "sample.pnml"), null));
            Assert.False((bool)typeof(PntExport).GetField("inhibitorWarning", Flags).GetValue(export));
            Assert.False((bool)typeof(PntExport).GetField("distributionWarning", Flags).GetValue(export));
        }
    }
}
