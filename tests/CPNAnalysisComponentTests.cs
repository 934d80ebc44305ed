/*
 * Drives the coloured-net analysis through reflection and the host form. One helper builds the
 * internal reachability graph for a loaded net under a 30-second limit, and another reads that
 * graph's properties by name. The tests compare node counts, deadlock flags and the written graph
 * text for three small nets. The unfolding test loads a coloured net into a FormMain descriptor,
 * runs the unfold handler, and checks that the descriptor now holds a different net whose places,
 * transition and edges carry the colour in their names.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CPNAnalysisComponent;
using CPNAnalysisComponent.Unfolding;
using PetriNetBase;
using PetriTool;
using Xunit;

namespace Tests
{
    public class CPNAnalysisComponentTests
    {
        /// <summary>The steps of the "CPN\Reachability graph" handler on the internal CReachabilityGraph.</summary>
        private static object ReachabilityGraph(PetriNet pn)
        {
            // The type is resolved by its full name from the assembly that holds CPNAnalysis, and
            // the net is passed as its only constructor argument.
            Type type = typeof(CPNAnalysis).Assembly.GetType("CPNAnalysisComponent.CReachabilityGraph");
            object rg = Activator.CreateInstance(type, pn);
            // A state that is not recognised again never ends the search.
            Assert.True(Task.Run(() => TestHost.Call(rg, "CreateReachabilityGraph")).Wait(30000));
            return rg;
        }

        private static T Get<T>(object rg, string property)
        {
            // GetProperty finds only public properties, so a wrong name yields null and a
            // NullReferenceException, and a wrong T fails the cast.
            return (T)rg.GetType().GetProperty(property).GetValue(rg);
        }

        [Fact]
        public void ReachabilityGraph_GuardLetsOneColourThroughThenDeadlock()
        {
            object rg = ReachabilityGraph(TestHost.Net("nets", "coloured.pnml"));
            // The two nodes are the initial marking and the marking after t1 fires with x=two. No
            // further firing follows from the second marking, which is the deadlock.
            Assert.Equal(2, Get<int>(rg, "NodeCount"));
            Assert.True(Get<bool>(rg, "HasDeadlock"));

            // Lines are matched by suffix because the node ids in front of each label are not
            // fixed here; Assert.Single also fails if a marking or arc is written twice.
            string[] lines = TestHost.Written(rg, "SaveReachabilityGraph").Split('\n');
            Assert.Contains("label=\"Format: (p1, p2)\"", lines);
            Assert.Single(lines, l => l.EndsWith("[ label = \"t1 with x=two\" ];"));
            Assert.Single(lines, l => l.EndsWith("[ label = \"(1`[one]++1`[two],)\"];"));
            Assert.Single(lines, l => l.EndsWith("[ label = \"(1`[one],1`[two])\"];"));
        }

        [Fact]
        public void ReachabilityGraph_FiringBackToTheSameMarkingIsOneNodeWithoutDeadlock()
        {
            object rg = ReachabilityGraph(TestHost.Net("testdata", "tools", "colouredloop.pnml"));
            // The firing leads back to the initial marking, so that state must be recognised as
            // existing: there is one node, and since a transition stays enabled there is no
            // deadlock.
            Assert.Equal(1, Get<int>(rg, "NodeCount"));
            Assert.False(Get<bool>(rg, "HasDeadlock"));
        }

        [Fact]
        public void ReachabilityGraph_EqualMarkingsReachedInOtherOrderAreOneNode()
        {
            object rg = ReachabilityGraph(TestHost.Net("testdata", "tools", "colouredreturn.pnml"));
            Assert.Equal(7, Get<int>(rg, "NodeCount"));
            // Seven nodes with eight arcs is two more arcs than a tree over seven nodes would have
            // (six), so at least two firings must end on a node that already exists.
            Assert.Equal(8, TestHost.Written(rg, "SaveReachabilityGraph").Split('\n').Count(l => l.Contains(" -> ")));
        }

        [Fact]
        public void Unfolding_CurrentNetBecomesPlaceTransitionNet()
        {
            using (FormMain main = new FormMain())
            {
                PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath("nets", "coloured.pnml"));
                PetriNet coloured = descriptor.CurrentPetriNet;
                // The handler is called the way an event would call it, with a null sender, and it
                // swaps the descriptor's current net.
                new CPNUnfolding(descriptor).CreateUnfoldedNet(null, EventArgs.Empty);

                PetriNet pn = descriptor.CurrentPetriNet;
                Assert.NotSame(coloured, pn);
                // Each coloured place splits into one place per colour, named place--{colour},
                // holding that colour's initial tokens. Only t1's binding x=two is kept, which
                // gives one transition with one input edge and one output edge.
                Assert.Equal(new[] { "p1--{one}:1", "p1--{two}:1", "p2--{one}:0", "p2--{two}:0" },
                    pn.GetPlaces().Select(p => p.Name + ":" + p.InitialTokenCount));
                Transition t = Assert.Single(pn.GetTransitions());
                Assert.Equal("t1_where_x_two", t.Name);
                Assert.Equal(new[] { "p1--{two}->t1_where_x_two", "t1_where_x_two->p2--{two}" },
                    pn.Elements.OfType<Edge>().Select(e => ((Node)e.Source).Name + "->" + ((Node)e.Target).Name));
            }
        }
    }
}
