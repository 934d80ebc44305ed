using System.Linq;
using MDDAnalysisComponent;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.DecDiagPackage.TMDDPackage;
using MDDAnalysisComponent.Garvevex.Events;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData;
using PetriNetBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MDDAnalysisComponent's events and group registries: a net cut into levels, the events' next-state relations
    /// extended by Confirm, and the reachable states found through them.
    /// </summary>
    public class MDDEventsTests
    {
        [Fact]
        public void ConfirmBuildsTheNextStateRelationOfEachEventOverItsLevels()
        {
            PetriNet net = TestHost.Net("testdata", "mdd", "shuttle.pnml");
            // Level 1 = {p1} (3 tokens: local state 0), level 2 = {p2} (empty: local state 0).
            MDD2KUnColouredGroups groups = Prepare(net, LevelDecompositionMode.Every1);
            groups.Confirm(1, 0);
            groups.Confirm(2, 0);
            UnColoured2KEvent t1 = Event(groups, "t1"), t2 = Event(groups, "t2");

            // t1 (p1 -> p2): level 2 goes 0 -> 1 (p2 = 1) and level 1 goes 0 -> 1 (p1 = 2).
            Assert.Equal(new[] { "0>1 0>1" }, Steps(t1.Root, 2));
            Assert.Equal(2, t1.Top);
            Assert.Equal(1, t1.Bot);
            // t2 needs a token on p2: no step yet.
            Assert.Empty(Steps(t2.Root, 2));

            // p2 = 1 reached: both events learn the steps from it.
            groups.Confirm(2, 1);
            Assert.Equal(new[] { "0>1 0>1", "1>2 0>1" }, Steps(t1.Root, 2));
            Assert.Equal(new[] { "1>0 0>2" }, Steps(t2.Root, 2));
            Assert.Equal(4, groups.GetGroup(1).GetTokenCount(2, net.GetPlaces().Single(p => p.Name == "p1")));
        }

        [Fact]
        public void MDD2KSaturationCountsTheReachableStates()
        {
            // Levels by the P-semiflows p1+p2, q1+q2, p2+m+q2; both idle, p critical, q critical.
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("testdata", "mdd", "mutex.pnml")) { Decomposition = LevelDecompositionMode.PInvariants };
            ssg.DisableUIInteractions();
            ssg.Run();
            Assert.Equal(3, ssg.StateSpace.Root.SolutionCount);
        }

        [Fact]
        public void AnInhibitorArcFromAReferencePlaceBlocksItsTransition()
        {
            // refinhibit.pnml: t1 (p1 -> p2) sits in a subnet and is inhibited through a reference to the marked p3.
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("testdata", "mdd", "refinhibit.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.DisableUIInteractions();
            ssg.Run();
            Assert.Equal(1, ssg.StateSpace.Root.SolutionCount);
        }

        [Fact]
        public void TimedSaturationFiresTheTimedEventsOfAStateSaturatedUntimedBefore()
        {
            // delay.pnml: t (fixed delay) moves the token of p1 to p2; only timed saturation fires it.
            var reach = new TimedSaturation(TestHost.Net("testdata", "mdd", "delay.pnml"));
            try
            {
                MDDNode start = reach.Start();
                Assert.Equal(1, reach.Saturate(start, false).SolutionCount);
                Assert.Equal(2, reach.Saturate(start, true).SolutionCount);
            }
            finally
            {
                MDDNode.SZINTUGRAS_ENABLED = false;
            }
        }

        /// <summary>The timed reachability run up to its first saturation, without the threshold dialog.</summary>
        private class TimedSaturation : TimedReachabilityData
        {
            private TMDD mdd;

            public TimedSaturation(PetriNet net) : base(net) { }

            public MDDNode Start()
            {
                var timedGroups = new MDD2KUnColouredTimedGroups();
                groups = timedGroups;
                groups.CreateGroups(petriNet, LevelDecompositionMode.Every1);
                var levels = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
                groups.LevelDescriptor = levels;
                tmdd = mdd = new TMDD(levels, timedGroups.MaxStateLevel, timedGroups.MaxStateLevel);
                return Initialize(mdd);
            }

            public MDDNode Saturate(MDDNode node, bool timed)
            {
                return RecSaturate(mdd, node.LevelNumber, node, Transposed.No, timed);
            }
        }

        /// <summary>The steps saturation takes before it fires: groups, levels, relations, events.</summary>
        private static MDD2KUnColouredGroups Prepare(PetriNet net, LevelDecompositionMode mode)
        {
            var groups = new MDD2KUnColouredGroups();
            net.ResetNet();
            groups.CreateGroups(net, mode);
            var levelDescriptor = new LevelsDescriptor<MDDNode, MDDFactory>(groups.GroupCount);
            groups.LevelDescriptor = levelDescriptor;
            groups.InitialMDD2Ks(levelDescriptor);
            groups.CreateEvents();
            return groups;
        }

        private static UnColoured2KEvent Event(MDD2KGroups groups, string name)
        {
            return groups.Events.Cast<UnColoured2KEvent>().Single(e => e.Transition.Name == name);
        }

        /// <summary>The relation's steps, "from>to" per level from the given one down.</summary>
        private static string[] Steps(MDD2KNode node, int level)
        {
            if (level == 0)
                return node.IsZeroNode ? new string[0] : new[] { "" };
            return node.GetAllPossibleTransitions(level)
                .SelectMany(p => Steps(node.GetChildren(level, p.I, p.J), level - 1).Select(s => (p.I + ">" + p.J + " " + s).Trim()))
                .OrderBy(s => s).ToArray();
        }
    }
}
