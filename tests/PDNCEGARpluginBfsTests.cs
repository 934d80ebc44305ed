/*
 * Tests the reachability search in PDN_CEGAR_plugin.Bfs on the same nets used by
 * PDNCEGARpluginNewTests, borrowing that class's helpers for loading nets, parsing targets and
 * replaying sequences. Run checks that IsReachable's return value agrees with the result passed to
 * the callback.
 */
using System.Collections.Generic;
using PDN_CEGAR_plugin;
using PDN_CEGAR_plugin.Bfs;
using Xunit;

namespace Tests
{
    public class PDNCEGARpluginBfsTests
    {
        /// <summary>
        /// Keeps the result handed to the callback and ignores console output.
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

        private static ReachabilityResult Run(PetriNetMatrix matrix, string target)
        {
            Caller caller = new Caller();
            var reachParams = new ReachabilityParams(matrix.InitialMarking, PDNCEGARpluginNewTests.Target(matrix, target), new List<PredicateConstraint>(), null);
            bool reachable = new Reachability(matrix, caller, reachParams).IsReachable();
            // The boolean answer and the reported result type must say the same thing.
            Assert.Equal(reachable, caller.Result.Result == ReachabilityResult.ResultType.Reachable);
            return caller.Result;
        }

        [Fact]
        public void IsReachable_TokenLentByCycle_SequenceReplaysToTarget()
        {
            PetriNetMatrix matrix = PDNCEGARpluginNewTests.Matrix("borrow.pnml");
            ReachabilityResult result = Run(matrix, "a=1 c=1");
            Assert.Equal(ReachabilityResult.ResultType.Reachable, result.Result);
            // The returned sequence must replay step by step from the initial marking to a=1 c=1.
            Assert.Equal("t1 t0 t2", PDNCEGARpluginNewTests.Replay(matrix, result.FiringSequence, PDNCEGARpluginNewTests.Target(matrix, "a=1 c=1")));
        }

        [Fact]
        public void IsReachable_StateEquationHoldsButTransitionStuck_NotReachable()
        {
            Assert.Equal(ReachabilityResult.ResultType.NotReachable, Run(PDNCEGARpluginNewTests.Matrix("stuck.pnml"), "c=1").Result);
        }
    }
}
