/*
 * Checks PntExport's SaveToPnt text by writing real PNML nets to a temporary file through TestHost
 * and comparing the result. It also checks that warning flags set during one export are cleared by
 * the next call to Analyze.
 */
using System;
using PntExportComponent;
using Xunit;

namespace Tests
{
    public class PntExportComponentTests
    {
        [Fact]
        public void SaveToPnt_SampleNet()
        {
            // Every expected line ends with Environment.NewLine, so the comparison matches the
            // platform's line ending.
            string n = Environment.NewLine;
            Assert.Equal("P   M   PRE,POST  NETZ 1:net             " + n + "  0 1    , 1" + n + "  1 0    1" + n + "@" + n
                + "place nr.             name capacity time" + n + "       0: p1                    oo    0" + n + "       1: p2                    oo    0" + n + "@" + n
                + "trans nr.             name priority time" + n + "       1: t1                    100    0" + n + "@" + n,
                TestHost.Written(new PntExport(), "SaveToPnt", TestHost.Net("nets", "sample.pnml")));
        }

        [Fact]
        public void SaveToPnt_WeightsReferencesWarnings_ResetByNextExport()
        {
            PntExport export = new PntExport();
            // Written puts a temporary file path before the net, as SaveToPnt's first argument.
            string text = TestHost.Written(export, "SaveToPnt", TestHost.Net("testdata", "export", "rules.pnml"));
            // p1 feeds t1 with weight 2 and t2 through its reference; the inhibitor arc from p3 is left out
            Assert.Contains("  0 2    , 1:2 2" + Environment.NewLine + "  1 0    1" + Environment.NewLine + "  2 0    " + Environment.NewLine + "@", text);
            // These flags are non-public, so they are read by reflection.
            Assert.True(TestHost.Field<bool>(export, "inhibitorWarning"));
            Assert.True(TestHost.Field<bool>(export, "distributionWarning"));

            // the next export (dialog cancelled) starts without the old warnings
            TestHost.WithDialogsClosed(() => export.Analyze(TestHost.Net("nets", "sample.pnml"), null));
            // The timer closes Analyze's dialog, which would otherwise block the test, and the
            // flags must already be cleared by then.
            Assert.False(TestHost.Field<bool>(export, "inhibitorWarning"));
            Assert.False(TestHost.Field<bool>(export, "distributionWarning"));
        }
    }
}
