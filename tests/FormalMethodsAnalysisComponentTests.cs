/*
 * Tests the formal-methods window on small nets from testdata/formal. One helper builds the window
 * from a loaded descriptor; another runs its dynamic-property calculation and reads eight labels
 * by field name, and the tests compare the Hungarian texts shown. Further tests click the
 * token-bounds link and write the reachability and coverability graphs. Others query the plug-in's
 * state-space result directly, through its non-public AnalysisResult property, with model-checking
 * formulas and bound lists.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FormalMethodsAnalysisComponent;
using MDDAnalysisComponent;
using PetriTool;
using Xunit;

namespace Tests
{
    public class FormalMethodsAnalysisComponentTests
    {
        /// <summary>The plug-in's window on a net of testdata/formal, as its menu item opens it.</summary>
        private static FormNetProperties Form(FormMain main, string file)
        {
            PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath("testdata", "formal", file));
            // The window receives the current net, the descriptor and a new FormalMethodsAnalysis
            // over that same descriptor, so each call works on its own analysis instance.
            return new FormNetProperties(descriptor.CurrentPetriNet, descriptor, new FormalMethodsAnalysis(descriptor));
        }

        /// <summary>The shown values: pureness, subclass, boundedness, deadlock freedom, reversibility, persistency, B-fairness, states.</summary>
        private static string[] Properties(FormMain main, string file)
        {
            FormNetProperties form = Form(main, file);
            // what the window does when it is shown
            TestHost.Call(form, "CalculateDynamicProperties");
            // The order of these field names fixes the order of the returned array, and the
            // expected arrays in the tests below follow it.
            return new[] { "tflPure", "lblSubclassValue", "tflBounded", "tflDeadlockFree", "tflReversible", "tflPersistent", "tflBFair", "lblNumberOfStatesValue" }
                .Select(name => TestHost.Field<Label>(form, name).Text).ToArray();
        }

        [Fact]
        public void Properties_BoundedLiveNet()
        {
            // cycle.pnml has two reachable states, one for each place holding the single token;
            // the graph test below writes them as (1,0) and (0,1).
            using (FormMain main = new FormMain())
                Assert.Equal(new[] { "tiszta", "jelölt gráf és állapotgép", "biztonságos (1-korlátos)", "holtpontmentes", "megfordítható", "perzisztens", "B-fair", "2" },
                    Properties(main, "cycle.pnml"));
        }

        [Fact]
        public void Properties_UnboundedPlaceAndDeadlock()
        {
            // Here reversibility, persistency and B-fairness share one text, and the state count
            // is not a number, because a place is unbounded; the coverability test writes that
            // place as ω.
            using (FormMain main = new FormMain())
                Assert.Equal(new[] { "nem tiszta", "szabad választású háló", "nem korlátos", "holtpont van", "ismeretlen", "ismeretlen", "ismeretlen", "végtelen" },
                    Properties(main, "generator.pnml"));
        }

        [Fact]
        public void Properties_BoundedNetWithConflictAndLoop()
        {
            // There are six states and a bound of 2. The bounds test below finds 2 as the largest
            // count for p1, p2 and p3 alike.
            using (FormMain main = new FormMain())
                Assert.Equal(new[] { "nem tiszta", "állapotgép", "2-korlátos", "holtpont van", "nem megfordítható", "nem perzisztens", "nem B-fair", "6" },
                    Properties(main, "choice.pnml"));
        }

        [Fact]
        public void Properties_WeightedArcsMakeAGeneralNet()
        {
            // Weighted arcs change only the subclass text, while the behavioural values match
            // those of the bounded live net.
            using (FormMain main = new FormMain())
                Assert.Equal(new[] { "tiszta", "általános Petri-háló", "2-korlátos", "holtpontmentes", "megfordítható", "perzisztens", "B-fair", "2" },
                    Properties(main, "weighted.pnml"));
        }

        [Fact]
        public void TokenBoundsLink_KeepsTheMarking()
        {
            using (FormMain main = new FormMain())
            {
                FormNetProperties form = Form(main, "choice.pnml");
                TestHost.Call(form, "CalculateDynamicProperties");
                // The link is found by control name, and the click is simulated by calling
                // OnLinkClicked with its first link, as a user click raises it.
                LinkLabel link = (LinkLabel)form.Controls["llbWriteBounds"];
                // a click on the link, its message box closed
                TestHost.WithDialogsClosed(() => TestHost.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])));
                // The bounds the link reports are 2 for every place, as the last test shows. The
                // current net still holds p1: 2, p2: 0, p3: 0 afterwards, so computing bounds does
                // not leave a reached marking in the net.
                Assert.Equal(new[] { "p1: 2", "p2: 0", "p3: 0" }, TestHost.Descriptor(main, null).CurrentPetriNet.GetPlaces().Select(p => p.Name + ": " + p.TokenCount).OrderBy(s => s));
            }
        }

        [Fact]
        public void SaveGraphs_ReachabilityAndCoverability()
        {
            using (FormMain main = new FormMain())
            {
                // Written returns what SaveReachabilityGraph writes. The Format header gives the
                // place order used in each node's label.
                string[] lines = TestHost.Written(Form(main, "cycle.pnml"), "SaveReachabilityGraph").Split('\n');
                Assert.Contains("label=\"Format: (p1, p2)\"", lines);
                Assert.Single(lines, l => l.EndsWith("[ label = \"(1,0)\"];"));
                Assert.Single(lines, l => l.EndsWith("[ label = \"(0,1)\"];"));
                Assert.Equal(2, lines.Count(l => l.Contains(" -> ")));

                // The coverability graph of the unbounded net marks the growing place with ω, here
                // the middle one of three places.
                Assert.Contains(TestHost.Written(Form(main, "generator.pnml"), "SaveCoverabilityGraph").Split('\n'), l => l.EndsWith("[ label = \"(1,ω,0)\"];"));
            }
        }

        /// <summary>The plug-in's state space of a net of testdata/formal, which its links query.</summary>
        private static MDDKMAnalysisResult AnalysisResult(FormMain main, string file)
        {
            PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath("testdata", "formal", file));
            // AnalysisResult is non-public, so it is read with Instance | NonPublic binding flags
            // from a fresh FormalMethodsAnalysis.
            return (MDDKMAnalysisResult)typeof(FormalMethodsAnalysis)
                .GetProperty("AnalysisResult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new FormalMethodsAnalysis(descriptor));
        }

        [Fact]
        public void AnalysisResult_ReachableAndUnreachableState()
        {
            using (FormMain main = new FormMain())
            {
                MDDKMAnalysisResult result = AnalysisResult(main, "cycle.pnml");
                // what the state link asks for the entered state
                Assert.True(result.ModelCheck("EF(p1=0 & p2=1)"));
                // p1=1 & p2=1 would need two tokens at once, and the only reachable states are
                // (1,0) and (0,1).
                Assert.False(result.ModelCheck("EF(p1=1 & p2=1)"));
            }
        }

        [Fact]
        public void AnalysisResult_TokenBounds()
        {
            using (FormMain main = new FormMain())
            {
                MDDKMAnalysisResult result = AnalysisResult(main, "choice.pnml");
                // what the bounds link lists: every place once, with its largest reachable token count
                Assert.Equal(new[] { "p1: 2", "p2: 2", "p3: 2" }, result.GetAllBounds().Select(b => b.Key.Name + ": " + b.Value).OrderBy(s => s));
            }
        }
    }
}
