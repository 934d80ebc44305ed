/*
 * Tests that run the LTL checker end to end on small nets loaded through TestHost. Negated turns a
 * formula into the automaton of its negation, and Checked runs BoostedProductSaturation with it on
 * a freshly loaded mutex.pnml, so each test starts from a new net and product. Other tests attach
 * a profiler or tracer to the same run. One builds a campaign configuration through reflection and
 * hands it to MDDAnalysis, one drives the campaign editor's remove handler on an empty job list,
 * and one generates an R3-COP test path on r3cop.pnml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LtlChecker.Automata;
using LtlChecker.Expressions;
using MDDAnalysisComponent;
using MDDAnalysisComponent.Garvevex.Groups;
using MDDAnalysisComponent.Garvevex.LTLModelChecking;
using MDDAnalysisComponent.Garvevex.OperationData;
using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath;
using MDDAnalysisComponent.Garvevex.OperationData.ShortestPath.R3CopTestGeneration;
using MDDAnalysisComponent.MeasurementCampaign;
using PetriNetBase;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The LTL jobs of the "Analysis component" (profile, trace, abstraction depths, measurement
    /// campaign) and R3-COP test input generation, run the way MDDAnalysis runs them.
    /// mutex.pnml: two processes share the token m; "G !(p2=1 & q2=1)" holds, "G F p2=1" fails.
    /// </summary>
    public class AnalysisLtlTests
    {
        /// <summary>
        /// The propositions are quoted place=count strings; the campaign test wraps the same
        /// constants in !( ) for its LtlExpression text.
        /// </summary>
        private const string Mutual = "G !(\"p2=1\" & \"q2=1\")", Starving = "G F \"p2=1\"";

        /// <summary>The negated formula's optimised automaton, as the LTL menu items build it.</summary>
        private static Automaton Negated(string formula)
        {
            // Negating first makes the automaton accept exactly the violating runs, so a run found
            // in the product is a counterexample and no run means the formula holds.
            var automaton = new Automaton(new Expression("!(" + formula + ")").ToNegatedNormalForm().ReduceOperators()).ToOrdinaryAutomaton();
            automaton.Optimize();
            return automaton;
        }

        /// <summary>
        /// Exceptions from Run are not caught here, so the depth test can assert on what a rejected
        /// depth throws.
        /// </summary>
        private static BoostedProductSaturation Checked(string formula, int k = 1)
        {
            var productSat = new BoostedProductSaturation(TestHost.Net("testdata", "mdd", "mutex.pnml"), Negated(formula)) { K = k, LevelDecompositionMode = LevelDecompositionMode.Every1 };
            productSat.Run();
            return productSat;
        }

        [Fact]
        public void ProfileLtlCountsTheSaturationCallsAndDrawsTheAutomaton()
        {
            var profiler = new Profiler();
            profiler.Start();
            // Parsing and printing the constant gives the profiler's own formatting, so the
            // expected text matches whatever spacing and quoting ToString produces.
            string expression = new Expression(Mutual).ToString();
            profiler.LtlExpression = expression;
            var productSat = new BoostedProductSaturation(TestHost.Net("testdata", "mdd", "mutex.pnml"), Negated(Mutual)) { profiler = profiler, LevelDecompositionMode = LevelDecompositionMode.Every1 };
            productSat.Run();
            Assert.True(productSat.VerificationPassed);
            Assert.True(profiler.GetTimesCalled(Methods.Saturate) > 0);
            // The statistics show the specification whole, and its negation.
            Assert.Contains("kifejezés:      " + expression + Environment.NewLine, profiler.ToString());
            Assert.Contains("Negálva:                  !(" + expression + ")", profiler.ToString());

            // The edge labels hold quoted propositions; dot must read the text.
            string name = Path.Combine(Path.GetTempPath(), "ltl-automaton-" + Guid.NewGuid().ToString("N"));
            AutomatonSerializer.WriteAutomaton(Negated(Mutual), name);
            Assert.True(File.Exists(name + ".png"));
        }

        [Fact]
        public void ProfilerTotalsOfAShortRun()
        {
            // The stopwatch starts before the profiler, so its elapsed time bounds TotalRuntime
            // from above.
            var wall = System.Diagnostics.Stopwatch.StartNew();
            var profiler = new Profiler();
            profiler.Start();
            profiler.MethodCall(Methods.DoStep);
            // The 90 ms lower bound leaves 10 ms of slack for timer and sleep granularity.
            System.Threading.Thread.Sleep(100);
            profiler.PhaseEnded(Phases.Initializing);
            profiler.Stop();
            // The ended outer phase is booked once; a step with no loop search averages 0 passes.
            Assert.InRange(profiler.TotalRuntime, TimeSpan.FromMilliseconds(90), wall.Elapsed);
            Assert.Equal(0d, profiler.CircleDetectInitiatedAvgPasses);
        }

        [Fact]
        public void TraceLtlRecordsTheCounterexample()
        {
            var tracer = new MDDAnalysisComponent.Tracer.Tracer("LTL model checking");
            var productSat = new BoostedProductSaturation(TestHost.Net("testdata", "mdd", "mutex.pnml"), Negated(Starving)) { tracer = tracer, LevelDecompositionMode = LevelDecompositionMode.Every1 };
            productSat.Run();
            // Single fails the test if the tracer records no Result node or more than one.
            var result = tracer.Root.Children.Single(c => c.Name == "Result");
            Assert.Equal("Verification failed.", result.Text);
            Assert.Contains(tracer.Root.Children, c => c.Name == "Counterexample");
            // Each saturation call nests its parameters, the call on the level below, ..., its return.
            var outer = tracer.Root.Children.First(c => c.Name == "Saturate").Children.ToList();
            // Only the first, second and last child names are compared; entries between the nested
            // call and the return may vary.
            Assert.Equal(new[] { "Parameters", "Saturate", "Return" }, new[] { outer[0].Name, outer[1].Name, outer.Last().Name });
        }

        [Fact]
        public void AbstractionDepthsAboveOneAreRefusedWhenACycleIsSearched()
        {
            // A property that holds needs no cycle search, so every depth gives the verdict.
            PetriNet net = TestHost.Net("testdata", "mdd", "mutex.pnml");
            // This run uses the default decomposition, and its Leveling is reused below with
            // FromCode, so every depth works on the same levels.
            var first = new BoostedProductSaturation(net, Negated(Mutual)) { LevelDecompositionMode = LevelDecompositionMode.Every1 };
            first.Run();
            // Depths 1 to 9 are tried.
            for (int k = 1; k < 10; k++)
            {
                var productSat = new BoostedProductSaturation(net, Negated(Mutual)) { K = k, LevelDecompositionMode = LevelDecompositionMode.FromCode, Leveling = first.Leveling };
                productSat.Run();
                Assert.True(productSat.VerificationPassed, "k=" + k);
            }
            Assert.False(Checked(Starving, 1).VerificationPassed);
            // Assert.Throws matches the exact type, so the refusal must arrive as a plain
            // Exception that wraps the NotSupportedException.
            var ex = Assert.Throws<Exception>(() => Checked(Starving, 2));
            Assert.IsType<NotSupportedException>(ex.InnerException);
        }

        [Fact]
        public void CampaignJobReadsTheLevelsBesideTheModelAndWritesItsSummary()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ltl-campaign-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The type is looked up by name in the MDDAnalysis assembly, and the true argument
            // lets Activator use a non-public parameterless constructor.
            var configType = typeof(MDDAnalysis).Assembly.GetType("MDDAnalysisComponent.Garvevex.LTLModelChecking.LtlSaturationConfiguration");
            foreach (var job in new[] { Tuple.Create(Mutual, VerificationResult.ResultEnum.Valid), Tuple.Create(Starving, VerificationResult.ResultEnum.Invalid) })
            {
                object config = Activator.CreateInstance(configType, true);
                // GetProperty returns null for an unknown name, so a misspelt property name fails
                // with a NullReferenceException rather than being skipped.
                Action<string, object> set = (p, v) => configType.GetProperty(p).SetValue(config, v);
                set("Model", TestHost.Net("testdata", "mdd", "mutex.pnml"));
                set("Specification", Negated(job.Item1));
                set("LtlExpression", "!(" + job.Item1 + ")");
                set("Goal", VerificationGoal.Validity);
                set("LevelMode", LevelDecompositionMode.FromFile);
                set("AbstractionDepth", 1);
                set("Profile", true);
                set("Save", true);
                set("AddToCsv", true);
                set("DataDirectory", dir);
                set("CsvPath", Path.Combine(dir, "Summary.csv"));
                // The private method is called by name with the configuration, a null second
                // argument and the label "job".
                var result = (VerificationResult)TestHost.Call(new MDDAnalysis(), "RunLtlSaturationWithConfiguration", config, null, "job");
                Assert.Equal(job.Item2, result.Result);
                // mutex.pnml.dcd: p1,p2 / m / q1,q2
                Assert.Equal(new[] { 2, 1, 2 }, result.Leveling.Select(l => l.Count));
            }
            // Both jobs append to the same Summary.csv; Skip(1) drops the header, and the second
            // semicolon-separated column gives the trace outcome in job order.
            var lines = File.ReadAllLines(Path.Combine(dir, "Summary.csv"));
            Assert.Equal(new[] { "No trace found", "Trace found" }, lines.Skip(1).Select(l => l.Split(';')[1]));
        }

        [Fact]
        public void CampaignEditorRemoveLastWithNoJobs()
        {
            var form = new MeasurementCampaignForm(TestHost.Net("testdata", "mdd", "mutex.pnml"));
            var remove = TestHost.Field<System.Windows.Forms.ToolStripMenuItem>(form, "removeMenuItem");
            // With no jobs the handler's count check skips RemoveAt, which would otherwise get
            // index -1; the sender is unused, so null is passed.
            TestHost.Call(form, "contextMenuStrip1_ItemClicked", null, new System.Windows.Forms.ToolStripItemClickedEventArgs(remove));
            Assert.Empty(form.Campaign.Jobs);
        }

        [Fact]
        public void R3CopGeneratesOnePathThroughOrderedRequirements()
        {
            PetriNet net = TestHost.Net("testdata", "mdd", "r3cop.pnml");
            var ssg = new MDDSaturationWithMDD2KData(net) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            // The cast throws InvalidCastException if saturation built uncoloured groups.
            var groups = (MDD2KColouredGroups)ssg.MDD2KGroups;
            var mc = new ColouredConsSatModelChecking(groups, ssg.StateSpace, net);
            // The requirements keep list order, first "p2:[1] = 1" then "p3:[2] = 1", each
            // compiled into a CTL tree by the model checker.
            var requirement = new OrderedTestRequirements(new[] { "p2:[1] = 1", "p3:[2] = 1" }
                .Select(r => (TestRequirement)new SingleTestRequirement(mc.BuildCtlExpressionTree(r))).ToList());
            IList<ColouredEventBindingPair> trace = null;
            // Running on a task with a 30 s wait turns a search that never ends into a failed test
            // instead of a hung run; the lambda stores the sequence in trace.
            Assert.True(Task.Run(() => trace = MultistatePathGeneration.GenerateTestSequence(groups, requirement)).Wait(30000), "no test path within 30 s");
            // Each step is its coloured transition's name and its variable binding, so the path
            // fires t1 twice with different bindings before t2.
            Assert.Equal(new[] { "t1 x=one", "t1 x=two", "t2 x=two" },
                trace.Select(s => s.ColouredEvent.ColouredTransition.Name + " " + s.Binding.VariableValueString));
        }
    }
}
