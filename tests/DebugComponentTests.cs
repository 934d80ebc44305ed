/*
 * Opens the diagnostics window for a net and checks the report in its single TextBox. The cases
 * are a full report for the sample net, a coarse transition whose links count as edges, and a
 * window that is only hidden when closed and is then reused for the next net.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DebugComponent;
using PetriNetBase;
using Xunit;

namespace Tests
{
    public class DebugComponentTests
    {
        private static string Text(DiagnosticsForm form)
        {
            // Single throws unless exactly one TextBox sits directly on the form, so adding a
            // second one or nesting it inside a panel breaks every test here.
            return form.Controls.OfType<TextBox>().Single().Text;
        }

        [Fact]
        public void Analyze_SampleNetReport()
        {
            string path = TestHost.FilePath("nets", "sample.pnml");
            IPetriNetAnalyzer analyzer = new Diagnostics();
            analyzer.Analyze(TestHost.Net("nets", "sample.pnml"), null);
            // Analyze returns nothing, so the window is read from the private field dForm. It is
            // disposed in finally so that a failed assertion still releases it.
            DiagnosticsForm form = TestHost.Field<DiagnosticsForm>(analyzer, "dForm");
            try
            {
                Assert.True(form.Visible);
                // Joining with a trailing empty string makes the expected text end with a newline
                // after the Problems section. The separator is Environment.NewLine, so the
                // comparison follows the platform's line endings.
                string expected = string.Join(Environment.NewLine,
                    "Net: net (Id: net)",
                    "File: " + path,
                    "",
                    "Net type",
                    "  Coloured nodes:    no",
                    "  Inhibitor arcs:    no",
                    "  Capacities:        no",
                    "  Priorities:        no",
                    "  Timed transitions: no",
                    "  Hierarchy:         no",
                    "",
                    "Root net net (Id: net)",
                    "Places (2)",
                    "  Place p1 [p1] at 100,100: initial 1, tokens 1, capacity Unlimited",
                    "  Place p2 [p2] at 300,100: initial 0, tokens 0, capacity Unlimited",
                    "Transitions (1)",
                    "  Transition t1 [t1] at 200,100: priority 100, enabled",
                    "Edges (2)",
                    "  a1: Place p1 [p1] -> Transition t1 [t1], weight 1",
                    "  a2: Transition t1 [t1] -> Place p2 [p2], weight 1",
                    "",
                    "Problems",
                    "  none",
                    "");
                Assert.Equal(expected, Text(form));
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void Analyze_CoarseTransitionWithLinksIsConnected()
        {
            Diagnostics diagnostics = new Diagnostics();
            diagnostics.Analyze(TestHost.Net("testdata", "export", "rules.pnml"), null);
            DiagnosticsForm form = TestHost.Field<DiagnosticsForm>(diagnostics, "dForm");
            try
            {
                // The edge into the coarse transition is listed with its id, and no node is
                // reported as lacking edges, so the coarse transition's links are counted as
                // connections.
                Assert.Contains("-> CoarseTransition sub [ct1]", Text(form));
                Assert.DoesNotContain("has no edges", Text(form));
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void ClosedWindowIsShownAgainWithTheNextNet()
        {
            Diagnostics diagnostics = new Diagnostics();
            diagnostics.Analyze(TestHost.Net("nets", "sample.pnml"), null);
            DiagnosticsForm form = TestHost.Field<DiagnosticsForm>(diagnostics, "dForm");
            try
            {
                form.Close();
                // Close must only hide the form: it stays undisposed, so the next Analyze call can
                // show the same dForm instance again.
                Assert.False(form.IsDisposed);
                Assert.False(form.Visible);

                diagnostics.Analyze(TestHost.Net("testdata", "tools", "isolated.pnml"), null);
                Assert.True(form.Visible);
                // The text now ends with the isolated net's problem list, in which the lone place
                // p1 is reported as having no edges.
                Assert.EndsWith("Problems" + Environment.NewLine + "  Place p1 [p1] has no edges" + Environment.NewLine, Text(form));
            }
            finally
            {
                form.Dispose();
            }
        }
    }
}
