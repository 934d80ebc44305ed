using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class LargeScaleStatisticsComponentTests
    {
        /// <summary>Runs the host as the command line does: PetriTool.exe net plugin:LSS p:iterations=N.</summary>
        private static string RunLss(string net, int iterations, out int exitCode)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo info = new ProcessStartInfo("mono",
                string.Format("\"{0}\" \"{1}\" plugin:LSS p:iterations={2}", Path.Combine(dir, "PetriTool.exe"), net, iterations))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = dir
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                exitCode = process.ExitCode;
                return output;
            }
        }

        [Fact]
        public void CommandLine_OneEnabledTransitionFiresEveryIteration()
        {
            int exitCode;
            string output = RunLss(TestHost.FilePath("testdata", "tools", "selfloop.pnml"), 5, out exitCode);
            Assert.Equal(0, exitCode);
            Assert.Contains("# Results after 5 firing: " + Environment.NewLine + "t1;5" + Environment.NewLine, output);
        }

        [Fact]
        public void CommandLine_DeadlockPrintsNoCountsAndStillExits()
        {
            int exitCode;
            string output = RunLss(TestHost.FilePath("nets", "sample.pnml"), 5, out exitCode);
            Assert.Equal(0, exitCode);
            Assert.Contains("Deadlock occured at iteration 2.", output);
            Assert.DoesNotContain("t1;", output);
        }
    }
}
