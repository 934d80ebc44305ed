/*
 * Runs the MDD analysis component's saturation jobs on small nets. Kronecker and MDD2K saturation
 * must both count the same states and give the same verdicts for the shared Holds and Fails
 * formulas. Lazy saturation is run on a coloured net, and incremental bounded saturation on each
 * next-state storage. The automated-measurement and LTL-transform entry points report through the
 * console, so their verdicts are read from output captured by TestHost.Output. Measure runs its
 * job on a worker task so that a hang fails after 30 s instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AnalysisComponent;
using MDDAnalysisComponent;
using MDDAnalysisComponent.Garvevex.OperationData;
using PetriTool;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The saturation jobs of AnalysisComponent on drain.pnml: two tokens flow
    /// p1 -> t1 -> p2 -> t2 -> p3, 6 reachable states, deadlock when both are on p3.
    /// </summary>
    public class AnalysisComponentTests
    {
        private static readonly string Drain = TestHost.FilePath("testdata", "mdd", "drain.pnml");
        /// <summary>
        /// On drain.pnml, EF(p3 = 2) holds once both tokens reach p3, and p3 = 3 needs a third
        /// token that never exists. The EU holds by firing t1 twice before any t2. AG(p3 = 0) fails
        /// after one t2, and p1 = 2 with p3 = 2 would need four tokens.
        /// </summary>
        private static readonly string[] Holds = { "EF(p3 = 2)", "EU(p3 = 0 u p2 = 2)", "!EF(p3 = 3)" }, Fails = { "AG(p3 = 0)", "EF(p1 = 2 & p3 = 2)" };

        [Fact]
        public void KroneckerSaturationWithTheDefaultLevelingCountsStatesAndChecksCtl()
        {
            // "Smart heuristic" is the leveling dialog's first choice.
            MDDKMAnalysisResult result = new MDDAnalysis().MDDKMSSAnalyze(TestHost.Net("testdata", "mdd", "drain.pnml"), LevelDecompositionMode.Heuristic);
            // Two identical tokens spread over three places give 6 markings (2,0,0 through 0,0,2),
            // and all of them are reachable.
            Assert.Equal(6, result.StateCount);
            // The formula is passed as the message, so a failure names it.
            Assert.All(Holds, f => Assert.True(result.ModelCheck(f), f));
            Assert.All(Fails, f => Assert.False(result.ModelCheck(f), f));
        }

        [Fact]
        public void Mdd2KSaturationWithTheDefaultLevelingCountsStatesAndChecksCtl()
        {
            var ssg = new MDDSaturationWithMDD2KData(TestHost.Net("testdata", "mdd", "drain.pnml")) { Decomposition = LevelDecompositionMode.Heuristic };
            ssg.Run();
            // The root's SolutionCount must match the 6 states found by the Kronecker run.
            Assert.Equal(6, ssg.StateSpace.Root.SolutionCount);
            Assert.All(Holds, f => Assert.True(ssg.RunConstrainedModelChecking(f), f));
            Assert.All(Fails, f => Assert.False(ssg.RunConstrainedModelChecking(f), f));
        }

        [Fact]
        public void LazySaturationCountsTheColouredStates()
        {
            // coloured.pnml: p1 holds [1] and [2]; t1 moves only [2] to p2.
            var ssg = new MDDLazySaturationWithMDD2KData(TestHost.Net("nets", "coloured.pnml")) { Decomposition = LevelDecompositionMode.Every1 };
            ssg.Run();
            // Two states: the initial marking and the one after t1 moves [2] to p2.
            Assert.Equal(2, ssg.StateSpace.Root.SolutionCount);
            // drain.pnml is refused by the constructor itself, before Run.
            Assert.Throws<ArgumentException>(() => new MDDLazySaturationWithMDD2KData(TestHost.Net("testdata", "mdd", "drain.pnml")));
        }

        [Fact]
        public void IncrementalBoundedSaturationGrowsTheBoundUntilTheVerdict()
        {
            // p3 = 2 lies 4 steps away: bounds 1..3 say False, bound 4 True; p3 = 3 never holds.
            foreach (var storage in new[] { IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2K, IncrementalBoundadSaturationDescriptor.NextStateStorage.Kronecker, IncrementalBoundadSaturationDescriptor.NextStateStorage.MDD2KContinuing })
            {
                // Every storage kind must reach the same verdicts.
                Assert.Equal("True", BoundedVerdict(storage, "EF(p3 = 2)"));
                Assert.Equal("False", BoundedVerdict(storage, "EF(p3 = 3)"));
            }
        }

        private static string BoundedVerdict(IncrementalBoundadSaturationDescriptor.NextStateStorage storage, string expr)
        {
            // With InitialBound 1 and Increment 1 the bound goes 1, 2, 3, 4, so EF(p3 = 2) turns
            // True only at the fourth step.
            var desc = new IncrementalBoundadSaturationDescriptor
            {
                PetriNet = TestHost.Net("testdata", "mdd", "drain.pnml"), Expression = expr, ExpectedResult = true,
                InitialBound = 1, Increment = 1, LevelingMethod = LevelDecompositionMode.Every1,
                NextStateStorageType = storage, TruncateMethod = EDDBoundedSaturationData.TruncateMethod.TruncateExact,
            };
            // The run prints "result;milliseconds" as its last line.
            string output = TestHost.Output(() => new IncrementalBoundedSaturation(desc).Run());
            // Trim drops the trailing newline so that Last is the result line. For example,
            // "...\nTrue;42\n" gives "True".
            return output.Trim().Split('\n').Last().Split(';')[0];
        }

        [Fact]
        public void AutomatedMeasurementPrintsItsLine()
        {
            // Analysis.Initialize would end the process after it; RemoteGUIRun is what it calls.
            string output = Measure("drain.pnml", "restarting", "EF(p3 = 2)");
            Assert.Contains("True;", output);
            // The AUTOMEAS line's fields are the measurement id m1, the net name without
            // extension, the method, the initial bound, the increment, the leveling, and the
            // expression.
            Assert.StartsWith("AUTOMEAS;m1;drain;restarting;1;1;Every1;EF(p3 = 2);", output.Split('\n').Single(l => l.StartsWith("AUTOMEAS;")));
        }

        [Fact]
        public void CompactingAutomatedMeasurementFindsTheVerdictOrExploresTheWholeNet()
        {
            // ring: p3 = 2 lies 4 steps away; waitmutex: cs1 = 2 never holds, the frontier ends after 3 steps.
            Assert.Contains("Iter: 4 finished (bound: 4..5), result: True", Measure("ring.pnml", "compacting", "EF(p3 = 2)"));
            // The two expected lines are joined by "\n", so this relies on the output's line ends.
            Assert.Contains("Iter: 3 finished (bound: 3..4), result: False\nThe cutEqResult is infinity labelled node. HALT.",
                Measure("waitmutex.pnml", "compactingsubtract", "EF(cs1 = 2)"));
        }

        private static string Measure(string net, string method, string expr)
        {
            // The worker task assigns output. It is read only after Wait returned true, because
            // otherwise the assertion has already failed.
            string output = null;
            using (FormMain main = new FormMain())
            {
                PDNAppDescriptor descriptor = TestHost.Descriptor(main, TestHost.FilePath("testdata", "mdd", net), new List<string> { "plugin:AUTOMEAS" }, new Dictionary<string, string>
                    { { "leveling", "Every1" }, { "measid", "m1" }, { "method", method }, { "initbound", "1" }, { "increment", "1" }, { "expr", expr }, { "expectedresult", "true" } });
                Assert.True(Task.Run(() => output = TestHost.Output(() =>
                {
                    // An exception is printed instead of rethrown, so its message ends up in the
                    // captured output that the callers inspect.
                    try { new MDDAnalysis().RemoteGUIRun(descriptor, MDDAnalysis.GUIFunctions.AutomatedMeasurement); }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                })).Wait(30000), "no verdict within 30 s");
            }
            return output;
        }

        [Fact]
        public void TransformLtlWritesTheFormulaOfEveryStoredAutomaton()
        {
            // The relative paths "sub" and "ltl.csv" are expected to end up under dir, which is
            // where the CSV is read back from.
            TestHost.InTempDirectory(dir =>
            {
                Directory.CreateDirectory("sub");
                File.Copy(TestHost.FilePath("testdata", "mdd", "response.spn"), Path.Combine("sub", "resp.spn"));
                using (FormMain main = new FormMain())
                {
                    // The net given is only needed to build the descriptor. The TRANSFORMLTL
                    // option reads the stored automata and writes the CSV named by "out".
                    new Analysis().Initialize(TestHost.Descriptor(main, Drain, new List<string> { "plugin:TRANSFORMLTL" }, new Dictionary<string, string> { { "out", "ltl.csv" } }));
                }
                // One row follows the header for each stored automaton: the formula in single
                // quotes, then the file name without extension (resp) as the Id.
                Assert.Equal(new[] { "Expression,Id", "'G(\"p\"=>F\"q\")',resp" }, File.ReadAllLines(Path.Combine(dir, "ltl.csv")));
            });
        }
    }
}
