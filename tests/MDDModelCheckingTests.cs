using System.Linq;
using MDDAnalysisComponent;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MDDAnalysisComponent's CTL model checking of coloured propositions, R3-COP test input generation with
    /// unordered requirements, and the CTL dialog.
    /// </summary>
    public class MDDModelCheckingTests
    {
        [Fact]
        public void ColouredPropositionsCountOneColourOrAllTokens()
        {
            // coloured.pnml: p1 holds [1] and [2]; t1 (guard x>1) moves only [2] to p2.
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("nets", "coloured.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            Assert.Equal(2, ssg.StateSpace.Root.SolutionCount);
            Assert.True(ssg.RunConstrainedModelChecking("EF(p2:[2] = 1)"));
            Assert.False(ssg.RunConstrainedModelChecking("EF(p2:[1] = 1)"));
            Assert.True(ssg.RunConstrainedModelChecking("AG(p1:[1] = 1)"));
            Assert.True(ssg.RunConstrainedModelChecking("EF(p1 = 1)"));
            Assert.False(ssg.RunConstrainedModelChecking("EF(p1 = 0)"));
        }

        [Fact]
        public void ExistentialReleaseHoldsWhereQHoldsUpToAStateWithPAndQ()
        {
            // drain.pnml: (2,0,0) -> (1,1,0) -> (1,0,1) keeps p1 >= 1 up to p3 = 1; E[p R q] = E[q U (p & q)] | EG q.
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("testdata", "mdd", "drain.pnml")) { Decomposition = LevelDecompositionMode.Heuristic };
            ssg.Run();
            Assert.True(ssg.RunConstrainedModelChecking("ER(p3 = 1 r p1 >= 1)"));
            Assert.False(ssg.RunConstrainedModelChecking("ER(p3 = 1 r p2 = 0)"));
        }

        [Fact]
        public void TestInputGenerationFindsAPathMeetingEveryOperandOfAnOr()
        {
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("nets", "coloured.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            var groups = (MDD2KColouredGroups)ssg.MDD2KGroups;
            var mc = new ColouredConsSatModelChecking(groups, ssg.StateSpace, ssg.PetriNet);
            // The Or is flattened into its operands; the nested And stays one requirement.
            var mbo = MultiBoolOperator.ConvertFromBinaryBoolOperators((BoolOperator)mc.BuildCtlExpressionTree("p2:[2] = 1 | (p1:[1] = 1 & p1:[2] = 0)"));
            Assert.Equal(2, mbo.Operands.Count);
            var reqs = new UnorderedTestRequirements(mbo.Operands.Select(o => (TestRequirement)new SingleTestRequirement(o)).ToList());
            var trace = MultistatePathGeneration.GenerateTestSequence(groups, reqs);
            // One firing of t1 with x = 2 meets both.
            Assert.Equal("x=two", Assert.Single(trace).Binding.ToString());
            Assert.True(reqs.IsSatisfied);
        }

        [Fact]
        public void CtlDialogGivesTheExpressionBackTrimmedWithItsOperatorsInCapitals()
        {
            var form = new FormCTLExpression { PetriNet = TestHost.Net("nets", "coloured.pnml"), Expression = " ef(p1 = 1) & AG(p2 = 0)\n" };
            Assert.Equal("EF(p1 = 1) & AG(p2 = 0)", form.Expression);
        }
    }
}
