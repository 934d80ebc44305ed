using System;
using System.Linq;
using LtlChecker.Automata;
using LtlChecker.Expressions;
using Expression = LtlChecker.Expressions.Expression;
using MDDAnalysisComponent;
using MDDAnalysisComponent.Garvevex.LTLModelChecking;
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
    /// 009's CTL model checkers on the state space of small nets (Kronecker saturation with
    /// MDDModelChecking, MDD2K saturation with the constrained ConsSatModelChecking), R3-COP test
    /// input generation, the CTL dialog, and the LTL product saturation with its trace.
    /// </summary>
    public class MDDModelCheckingTests
    {
        // cycle.pnml: one token going round p1 -> t1 -> p2 -> t2 -> p1, starting on p1.
        private static readonly Tuple<string, bool>[] CycleFormulas =
        {
            Tuple.Create("EF(p2 = 1)", true),
            Tuple.Create("EF(p1 = 1 & p2 = 1)", false),
            Tuple.Create("AG(p1 = 1 | p2 = 1)", true),
            Tuple.Create("AG(p1 = 1)", false),
            Tuple.Create("EU(p1 = 1 u p2 = 1)", true),
            Tuple.Create("EU(p2 = 1 u p1 = 0)", false),
            Tuple.Create("!EF(p1 = 2)", true),
        };

        [Fact]
        public void CtlFormulasGetTheirVerdictsOnTheKroneckerStateSpace()
        {
            var ssg = new MDDSaturationWithKMData(TestHost.Net("testdata", "formal", "cycle.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            foreach (var f in CycleFormulas)
                Assert.True(f.Item2 == ssg.RunModelChecking(f.Item1), f.Item1);
        }

        [Fact]
        public void CtlFormulasGetTheirVerdictsByConstrainedSaturation()
        {
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("testdata", "formal", "cycle.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            foreach (var f in CycleFormulas)
                Assert.True(f.Item2 == ssg.RunConstrainedModelChecking(f.Item1), f.Item1);
        }

        [Fact]
        public void ColouredPropositionsCountOneColourOrAllTokens()
        {
            // coloured.pnml: p1 holds [1] and [2]; t1 (guard x>1) moves only [2] to p2.
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("nets", "coloured.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            Assert.True(ssg.RunConstrainedModelChecking("EF(p2:[2] = 1)"));
            Assert.False(ssg.RunConstrainedModelChecking("EF(p2:[1] = 1)"));
            Assert.True(ssg.RunConstrainedModelChecking("AG(p1:[1] = 1)"));
            Assert.True(ssg.RunConstrainedModelChecking("EF(p1 = 1)"));
            Assert.False(ssg.RunConstrainedModelChecking("EF(p1 = 0)"));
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

        [Fact]
        public void LtlPropertyHoldsOnTheCycleAndFailsWhereTheTokenStops()
        {
            // Validity of "G F p1=1": the negation must have no accepting run in the product.
            Assert.True(LtlValid("formal", "cycle.pnml", "G F \"p1=1\""));
            Assert.False(LtlValid("mdd", "stop.pnml", "G F \"p1=1\""));
        }

        [Fact]
        public void TraceNestsEverySaturationCallUnderItsCallerUpToItsReturn()
        {
            var tracer = new MDDAnalysisComponent.Tracer.Tracer("LTL model checking");
            LtlValid("formal", "cycle.pnml", "G F \"p1=1\"", tracer);
            Assert.Equal(new[] { "Predicate constraint", "Initial state", "Saturate", "Saturate", "Result", "Counterexample" },
                tracer.Root.Children.Select(c => c.Name));
            // The top-level call: its parameters, the call on the level below, ..., its return.
            var outer = tracer.Root.Children.ElementAt(2).Children.ToList();
            Assert.Equal("Parameters", outer.First().Name);
            Assert.Equal("Saturate", outer[1].Name);
            Assert.Equal("Return", outer.Last().Name);
        }

        private static bool LtlValid(string folder, string net, string formula, MDDAnalysisComponent.Tracer.Tracer tracer = null)
        {
            var e = new Expression("!(" + formula + ")");
            var automaton = new Automaton(e.ToNegatedNormalForm()).ToOrdinaryAutomaton();
            var productSat = new BoostedProductSaturation(TestHost.Net("testdata", folder, net), automaton) { K = 1, LevelDecompositionMode = LevelDecompositionMode.Every1, Tracer = tracer };
            productSat.Run();
            return productSat.VerificationPassed;
        }
    }
}
