/*
 * Tests that build small decision diagrams through the helpers, run the library's set, distance
 * and relation operations on them, and read the results back as sorted strings. Build turns each
 * "top.….level1" string into a chain of single-edge nodes from level 1 upward, checks each node in
 * and unions the chains into the root. Paths, Distances and Pairs read MDDs, EDD edges and MDD2K
 * transitions back as text. FakeGroups, FakeGroup and CountObserver stand in for the library's
 * group and observer interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MDDAnalysisComponent.Common;
using MDDAnalysisComponent.DecDiagPackage.EDDPackage;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDD2KPackage;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Group;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.StateDescriptor;
using PetriNetBase;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The decision-diagram core of 009: MDD set algebra, EDD distances, MDD2K relations.
    /// States are written "top.….level1", one local state per level.
    /// </summary>
    public class MDDCoreTests
    {
        [Fact]
        public void MddSetAlgebraGivesTheExpectedStates()
        {
            // Three levels counting the terminal level 0, so each state has two components, one
            // for level 2 and one for level 1, and each of those levels gets three edges.
            var ld = new LevelsDescriptor<MDDNode, MDDFactory>(3);
            ld.SetEdgeCount(1, 3);
            ld.SetEdgeCount(2, 3);
            MDD a = Build(ld, "0.0", "1.2", "2.1");
            MDD b = Build(ld, "1.2", "2.2");

            // Union works on a clone, so a keeps its three states for the intersection and the
            // difference below.
            MDD union = a.CloneMDD();
            union.Union(b);
            Assert.Equal(new[] { "0.0", "1.2", "2.1", "2.2" }, States(union.Root));
            // SolutionCount is the number of paths to the terminal one, here the four states
            // listed above.
            Assert.Equal(4, union.Root.SolutionCount);

            MDD intersection = a.CloneMDD();
            intersection.Intersect(b);
            Assert.Equal(new[] { "1.2" }, States(intersection.Root));

            // Difference is not symmetric: both orders in one cache lifetime.
            MDDNode bInA = b.CopyTo(a);
            // bInA is b's diagram as a node usable by a's local operations, so both operands of
            // the difference come from one diagram: {0.0, 1.2, 2.1} minus {1.2, 2.2} leaves {0.0,
            // 2.1}, and the reverse order leaves {2.2}.
            Assert.Equal(new[] { "0.0", "2.1" }, States(a.DiffrenceNodeLocal(a.Root, bInA)));
            Assert.Equal(new[] { "2.2" }, States(a.DiffrenceNodeLocal(bInA, a.Root)));
            // An empty result is the zero node of its level.
            Assert.True(a.DiffrenceNodeLocal(a.Root, a.Root).IsZeroNode);
        }

        [Fact]
        public void MddComplementIsTakenOverTheGroupsReachableLocalStates()
        {
            var ld = new LevelsDescriptor<MDDNode, MDDFactory>(3);
            ld.SetEdgeCount(1, 3);
            ld.SetEdgeCount(2, 3);
            // Level 2 has reached {0,1,2}, level 1 only {0,1} (local state 2 is not reached).
            var groups = new FakeGroups(new FakeGroup(0, 1, 2), new FakeGroup(0, 1));
            MDD a = Build(ld, "0.0", "0.1", "1.1");

            // Top 0 is full (no state), top 1 lacks 1.0, top 2 is empty (all reached states below).
            MDD inverse = a.MakeInverse(groups);
            // The reached universe is 3 times 2, which gives six states: 0.0, 0.1, 1.0, 1.1, 2.0
            // and 2.1. Taking away a's three states leaves 1.0, 2.0 and 2.1.
            Assert.Equal(new[] { "1.0", "2.0", "2.1" }, States(inverse.Root));
            Assert.Equal(3, inverse.Root.SolutionCount);
            // Complementing twice against the same groups gives back the original three states.
            Assert.Equal(new[] { "0.0", "0.1", "1.1" }, States(inverse.MakeInverse(groups).Root));
        }

        [Fact]
        public void ColouredStatesAreCapturedAndRestoredByMarking()
        {
            PetriNet net = TestHost.Net("nets", "coloured.pnml");
            ColouredPlace p1 = net.GetColouredPlaces().Single(p => p.Name == "p1");
            ColouredTransition t1 = net.GetColouredTransitions().Single();
            var descriptor = new ColouredStatesDescriptor(net.GetColouredPlaces());
            var counts = new List<int>();
            // The test expects the observer to be told 1 and then 2 over the whole run, so firing
            // again after the restore reaches the known state 1 without a further report.
            descriptor.Attach(new CountObserver(counts));

            // The initial marking is stored as state 0.
            Assert.Equal(0, descriptor.GetCurrentStateId());
            Assert.True(descriptor.IsTransitionEnabled(t1));
            // Only x = two passes the guard x>1: [two] moves from p1 to p2.
            t1.Fire();
            Assert.Equal(1, descriptor.GetCurrentStateId());
            Assert.False(descriptor.IsTransitionEnabled(t1));

            // Restoring state 0 puts both coloured tokens back on p1 and makes 0 the current state
            // again.
            descriptor.RestoreState(0);
            Assert.Equal("1`[one]++1`[two]", Parser.TokensToString(p1.Tokens));
            Assert.Equal(0, descriptor.GetCurrentStateId());
            // Firing after a restore leaves the stored state 0 as it was.
            t1.Fire();
            Assert.Equal(1, descriptor.GetCurrentStateId());
            Assert.Equal(new[] { 1, 2 }, counts);
        }

        [Fact]
        public void EddUnionTakesMinimalAndIntersectionMaximalDistances()
        {
            var ld = new LevelsDescriptor<EDDNode, EDDFactory>(3);
            EDD edd = new EDD(ld);
            EDDNode one = ld.TerminalONE;

            // p: 0.0 at distance 1, 1.0 at distance 3.
            EDDNode x = Node(edd, 1, Tuple.Create(0, one, 0));
            // The label 1 on the edge into the level 2 node is added to every path below it, and
            // the label 2 on edge 1 makes 1.0 cost 1 + 2 + 0 = 3.
            EDDEdge p = EDDEdge.GetInstance(Node(edd, 2, Tuple.Create(0, x, 0), Tuple.Create(1, x, 2)), 1);
            // q: 0.0 at distance 2, 1.1 at distance 0.
            EDDNode y0 = Node(edd, 1, Tuple.Create(0, one, 0));
            EDDNode y1 = Node(edd, 1, Tuple.Create(1, one, 0));
            EDDEdge q = EDDEdge.GetInstance(Node(edd, 2, Tuple.Create(0, y0, 2), Tuple.Create(1, y1, 0)), 0);

            // Union keeps each state of either operand with the smaller distance. For 0.0 that is
            // min(1, 2) = 1, while 1.0 (3) and 1.1 (0) come from one operand only.
            var union = Distances(EDD.UnionMinLocal(p, q));
            Assert.Equal(new Dictionary<string, int> { { "0.0", 1 }, { "1.0", 3 }, { "1.1", 0 } }, union);

            // Intersection keeps only states in both operands, here just 0.0, with the larger
            // distance max(1, 2) = 2.
            var intersection = Distances(EDD.IntersectMaxLocal(p, q));
            Assert.Equal(new Dictionary<string, int> { { "0.0", 2 } }, intersection);
        }

        [Fact]
        public void EddNodeTakenFromThePoolComputesItsOwnMaxDistance()
        {
            var ld = new LevelsDescriptor<EDDNode, EDDFactory>(2);
            EDD edd = new EDD(ld);
            EDDNode far = edd.NewNode(1);
            // far is read without being checked in, so MaxDistance comes straight from its one
            // edge, labelled 5.
            far[0] = EDDEdge.GetInstance(ld.TerminalONE, 5);
            Assert.Equal(5, far.MaxDistance);
            far.Dispose();
            // The next new node reuses the disposed instance.
            Assert.Equal(2, Node(edd, 1, Tuple.Create(0, ld.TerminalONE, 2)).MaxDistance);
        }

        [Fact]
        public void Mdd2KRelationIsQueriedWithSkippedLevelsAsIdentity()
        {
            var stateLevels = new LevelsDescriptor<MDDNode, MDDFactory>(3);
            stateLevels.SetEdgeCount(1, 3);
            stateLevels.SetEdgeCount(2, 2);
            // Step places state level lvl's from part at relation level 2*lvl and its to part at
            // 2*lvl-1. State level 2 therefore uses relation levels 4 and 3, and state level 1
            // uses 2 and 1.
            var descriptor = new MDD2KLevelsDescriptor(5, stateLevels);
            MDD2K rel = new MDD2K(descriptor);
            MDD2KNode one = descriptor.TerminalONE;

            // r1: state level 2 steps 0 -> 1, state level 1 is skipped (keeps its state).
            MDD2KNode r1 = Step(rel, 2, 0, 1, one);
            Assert.Equal(new[] { 1 }, r1.GetPossibleToStates(2, 0).ToArray());
            Assert.Empty(r1.GetPossibleToStates(2, 1));
            Assert.Equal(new[] { 0 }, r1.GetPossibleFromStates(2, 1).ToArray());
            Assert.Equal(new[] { "0>1" }, Pairs(r1.GetAllPossibleTransitions(2)));
            // The pair 0 -> 0 is not in r1, so its child is the zero node.
            Assert.True(r1.GetChildren(2, 0, 0).IsZeroNode);

            // below is what follows the step 0 -> 1, where r1 has nothing for state level 1.
            // Queries on it treat that level as identity over its three local states.
            MDD2KNode below = r1.GetChildren(2, 0, 1);
            Assert.Equal(new[] { "0>0", "1>1", "2>2" }, Pairs(below.GetAllPossibleTransitions(1)));
            Assert.Equal(new[] { 2 }, below.GetPossibleFromStates(1, 2).ToArray());
            // Limited to a group that reached {0, 2}, the identity pairs are cut down to those two
            // states.
            Assert.Equal(new[] { "0>0", "2>2" }, Pairs(below.GetAllPossibleReachableTransitions(1, new FakeGroup(0, 2))));

            // Union with r2 (level 1 steps 0 -> 1): below 0 -> 1 the identity gains 0 -> 1.
            MDD2KNode r2 = Step(rel, 2, 0, 1, Step(rel, 1, 0, 1, one));
            MDD2KNode u = rel.UnionNodeLocal(r1, r2);
            MDD2KNode uBelow = u.GetChildren(2, 0, 1);
            // From 0, r1 brings its identity step 0 -> 0 and r2 brings 0 -> 1. From 2, only r1's
            // identity step 2 -> 2 is left.
            Assert.Equal(new[] { 0, 1 }, uBelow.GetPossibleToStates(1, 0).OrderBy(s => s).ToArray());
            Assert.Equal(new[] { 2 }, uBelow.GetPossibleToStates(1, 2).ToArray());
            Assert.Equal(new[] { "0>0", "0>1", "1>1", "2>2" }, Pairs(uBelow.GetAllPossibleTransitions(1)));
            // From 1 the to level is skipped: only 1 -> 1.
            Assert.Same(one, uBelow.GetChildren(1, 1, 1));
            Assert.True(uBelow.GetChildren(1, 1, 0).IsZeroNode);
            // Adding a relation already contained gives the same canonical node.
            Assert.Same(u, rel.UnionNodeLocal(u, r1));

            // Union of whole relations: r1 with one built in another MDD2K (level 2 steps 1 -> 0).
            MDD2K other = new MDD2K(descriptor);
            other.Root = Step(other, 2, 1, 0, one);
            rel.Root = r1;
            rel.Union(other);
            Assert.Equal(new[] { "0>1", "1>0" }, Pairs(rel.Root.GetAllPossibleTransitions(2)));
        }

        #region Helpers

        /// <summary>MDD holding the given states, built path by path.</summary>
        private static MDD Build(LevelsDescriptor<MDDNode, MDDFactory> ld, params string[] states)
        {
            MDD mdd = new MDD(ld);
            foreach (string state in states)
            {
                // The components are reversed so that local[level - 1] is the state of that level.
                // For example "1.2" becomes [2, 1]: level 1 takes 2 and level 2 takes 1.
                int[] local = state.Split('.').Select(int.Parse).Reverse().ToArray();
                MDDNode node = ld.TerminalONE;
                for (int level = 1; level <= ld.TopLevelNumber; level++)
                {
                    MDDNode parent = mdd.NewNode(level);
                    parent[local[level - 1]] = node;
                    // The loop goes on from the node CheckInKill returns, not from parent, so each
                    // chain is built from checked-in nodes.
                    node = mdd.CheckInKill(level, parent);
                }
                // The first chain becomes the root, and each later chain is unioned into it.
                mdd.Root = mdd.Root == null ? node : mdd.UnionNodeLocal(mdd.Root, node);
            }
            return mdd;
        }

        private static string[] States(MDDNode node)
        {
            return Paths(node).OrderBy(s => s).ToArray();
        }

        private static IEnumerable<string> Paths(MDDNode node)
        {
            // At the terminal level, the zero node ends no path and the one node ends exactly one
            // empty path.
            if (node.LevelNumber == 0)
                return node.IsZeroNode ? new string[0] : new[] { "" };
            var result = new List<string>();
            for (int i = 0; i < node.EdgeCount; i++)
                foreach (string rest in Paths(node[i]))
                    result.Add(rest == "" ? i.ToString() : i + "." + rest);
            return result;
        }

        /// <summary>
        /// Each tuple is (edge index, child, label). Edges that are not listed keep whatever a new
        /// node holds.
        /// </summary>
        private static EDDNode Node(EDD edd, int level, params Tuple<int, EDDNode, int>[] edges)
        {
            EDDNode node = edd.NewNode(level);
            foreach (var edge in edges)
                node[edge.Item1] = EDDEdge.GetInstance(edge.Item2, edge.Item3);
            return edd.CheckInKill(level, node);
        }

        /// <summary>Distance of every state: the sum of the labels on its path.</summary>
        private static Dictionary<string, int> Distances(EDDEdge edge)
        {
            var result = new Dictionary<string, int>();
            // An infinity-labelled edge leads to no states.
            if (edge.IsInfinityLabelled)
                return result;
            if (edge.Node.LevelNumber == 0)
            {
                if (!edge.Node.IsZeroNode)
                    result.Add("", edge.Label);
                return result;
            }
            for (int i = 0; i < edge.Node.EdgeCount; i++)
                foreach (var item in Distances(edge.Node[i]))
                    result.Add(item.Key == "" ? i.ToString() : i + "." + item.Key, item.Value + edge.Label);
            return result;
        }

        /// <summary>Relation node stepping state level lvl from -> to, then continuing with below.</summary>
        private static MDD2KNode Step(MDD2K rel, int lvl, int from, int to, MDD2KNode below)
        {
            // The to node is built and checked in first, because the from node's edge must point
            // to the node that check-in returns.
            MDD2KNode toNode = rel.NewNode(2 * lvl - 1);
            toNode[to] = below;
            toNode = toNode.ContainerNative.CheckInKill(toNode);
            MDD2KNode fromNode = rel.NewNode(2 * lvl);
            fromNode[from] = toNode;
            return fromNode.ContainerNative.CheckInKill(fromNode);
        }

        private static string[] Pairs(IEnumerable<DisposableIJPair> pairs)
        {
            // Pairs are sorted as text, so the expected arrays are written in that order.
            return pairs.Select(p => p.I + ">" + p.J).OrderBy(s => s).ToArray();
        }

        private class FakeGroup : IGroup
        {
            public FakeGroup(params int[] reachable) { GloballyReachableStates = reachable.ToList(); }

            public ICollection<int> GloballyReachableStates { get; private set; }

            public int GetCurrentStateId() { throw new NotSupportedException(); }

            public int StatesCount { get { return GloballyReachableStates.Count; } }

            public IStatesDescriptor StatesDescriptor { get { return null; } }
        }

        private class FakeGroups : IGroups
        {
            private readonly IGroup[] groups;

            /// <summary>Group n is level n; index 0 is unused.</summary>
            public FakeGroups(params IGroup[] topDown) { groups = new IGroup[] { null }.Concat(topDown.Reverse()).ToArray(); }

            /// <summary>
            /// Slot 0 counts too, so two groups give a GroupCount of 3.
            /// </summary>
            public int GroupCount { get { return groups.Length; } }

            public IGroup GetAbstractGroup(int groupNumber) { return groups[groupNumber]; }
        }

        private class CountObserver : IEdgeCountObserver
        {
            private readonly List<int> counts;

            public CountObserver(List<int> counts) { this.counts = counts; }

            /// <summary>
            /// Each reported edge count is appended, so the list keeps the order of the reports.
            /// </summary>
            public void SetEdgeCount(int edgeCount) { counts.Add(edgeCount); }
        }

        #endregion
    }
}
