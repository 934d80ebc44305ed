/*
 * Tests the reachability search in PDN_CEGAR_plugin.New on small nets loaded from testdata/cegar.
 * Run builds a Reachability from the net's initial marking and a target parsed by Target, and
 * checks that IsReachable's return value matches the callback's result. Replay fires a returned
 * sequence with every step checked for enablement. One test turns off the T-invariant filter by
 * reflection to show that the search then runs until Stop is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PDN_CEGAR_plugin;
using PDN_CEGAR_plugin.New;
using Xunit;

namespace Tests
{
    public class PDNCEGARpluginNewTests
    {
        /// <summary>
        /// Keeps the last result handed to the callback and ignores console output.
        /// </summary>
        private class Caller : ICaller
        {
            public ReachabilityResult Result;

            public void ReachabilityFinishedCallback(ReachabilityResult result)
            {
                Result = result;
            }

            public void WriteToConsole(string text)
            {
            }
        }

        internal static PetriNetMatrix Matrix(string net)
        {
            return new PetriNetMatrix(TestHost.Net("testdata", "cegar", net));
        }

        /// <summary>The target marking from "place=tokens" pairs; places not named get 0.</summary>
        internal static Vector Target(PetriNetMatrix matrix, string marking)
        {
            // The vector starts with one zero entry per place, and only the places named in the
            // string are overwritten. For example "a=1 c=1" sets a and c to 1 and leaves every
            // other place at 0.
            Vector target = new Vector(matrix.PlaceCount);
            foreach (string pair in marking.Split(' '))
            {
                string[] kv = pair.Split('=');
                target[Array.IndexOf(matrix.PlaceNames, kv[0])] = int.Parse(kv[1]);
            }
            return target;
        }

        private static Reachability Create(PetriNetMatrix matrix, string target, Caller caller)
        {
            // The run gets an empty list of predicate constraints.
            var reachParams = new ReachabilityParams(matrix.InitialMarking, Target(matrix, target), new List<PredicateConstraint>(), null);
            return new Reachability(matrix, caller, reachParams);
        }

        private static ReachabilityResult Run(PetriNetMatrix matrix, string target)
        {
            Caller caller = new Caller();
            bool reachable = Create(matrix, target, caller).IsReachable();
            // The boolean answer and the reported result type must say the same thing.
            Assert.Equal(reachable, caller.Result.Result == ReachabilityResult.ResultType.Reachable);
            return caller.Result;
        }

        /// <summary>Fires the sequence from m0, each transition enabled, and names it.</summary>
        internal static string Replay(PetriNetMatrix matrix, Vector sequence, Vector target)
        {
            Vector m = matrix.InitialMarking;
            for (int i = 0; i < sequence.Length; i++)
            {
                // Each transition is checked for enablement before it fires, so a sequence that
                // only satisfies the state equation fails here and not only at the final
                // comparison.
                Assert.False(matrix.IsDisabledByArc(m, sequence[i]));
                m = matrix.FireTransition(m, sequence[i]);
            }
            // After the last firing the marking must equal the target exactly.
            Assert.Equal(target, m);
            // The transition indices are turned into names and joined with spaces, so the order
            // can be compared as one string.
            return string.Join(" ", Enumerable.Range(0, sequence.Length).Select(i => matrix.TransitionNames[sequence[i]]));
        }

        [Fact]
        public void IsReachable_TokenLentByCycle_SequenceReplaysToTarget()
        {
            // t0 needs the token of a on b: the increment constraint asks for t1, t2 brings it back
            PetriNetMatrix matrix = Matrix("borrow.pnml");
            ReachabilityResult result = Run(matrix, "a=1 c=1");
            Assert.Equal(ReachabilityResult.ResultType.Reachable, result.Result);
            Assert.Equal("t1 t0 t2", Replay(matrix, result.FiringSequence, Target(matrix, "a=1 c=1")));
        }

        [Fact]
        public void IsReachable_StateEquationHasNoSolution_NotReachable()
        {
            // Asking for c=1 with a back at 0 gives a state equation with no solution, so the
            // answer is NotReachable.
            Assert.Equal(ReachabilityResult.ResultType.NotReachable, Run(Matrix("borrow.pnml"), "c=1").Result);
        }

        [Fact]
        public void IsReachable_StateEquationHoldsButTransitionStuck_NotReachable()
        {
            // x = (t0, t1) solves the state equation, but t0 needs two tokens on b and only one comes
            Assert.Equal(ReachabilityResult.ResultType.NotReachable, Run(Matrix("stuck.pnml"), "c=1").Result);
        }

        [Fact]
        public void IsReachable_TinvariantCycle_FilterEndsSearch_WithoutFilterRunsUntilStopped()
        {
            // Each increment makes the solver add the T-invariant t1 t2 once more; firing it carries
            // the one token back and forth and ends where the last partial solution ended.
            PetriNetMatrix matrix = Matrix("tinv.pnml");
            Assert.Equal(ReachabilityResult.ResultType.FilteredSolutions, Run(matrix, "a=1 c=1").Result);

            // FilterByTinvariants is a non-public static field, so it is reached by reflection.
            FieldInfo filter = typeof(Reachability).Assembly.GetType("PDN_CEGAR_plugin.New.Config").GetField("FilterByTinvariants", BindingFlags.NonPublic | BindingFlags.Static);
            filter.SetValue(null, false);
            try
            {
                Caller caller = new Caller();
                Reachability reach = Create(matrix, "a=1 c=1", caller);
                Task run = Task.Run(() => reach.IsReachable());
                // With the filter off, the search is expected to still be running after one
                // second.
                Assert.False(run.Wait(1000));
                reach.Stop();
                // After Stop, the search must finish within ten seconds and report Stopped.
                Assert.True(run.Wait(10000));
                Assert.Equal(ReachabilityResult.ResultType.Stopped, caller.Result.Result);
            }
            finally
            {
                // The field is static, so it is set back to true even when an assertion fails,
                // leaving the filter on for other tests.
                filter.SetValue(null, true);
            }
        }
    }
}
