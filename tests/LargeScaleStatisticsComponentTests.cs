/*
 * Runs the large-scale statistics plug-in in two ways. The first starts PetriTool.exe under mono
 * with the plug-in and an iteration count on its command line, then reads the output. The second
 * works in-process through the run form, whose place table must average a place's tokens over
 * every marking visited.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class LargeScaleStatisticsComponentTests
    {
        /// <summary>Runs the host as the command line does: PetriTool.exe net plugin:LSS p:iterations=N.</summary>
        private static string RunLss(string net, int iterations, out int exitCode)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Both paths are quoted, so a space in a path does not split an argument; the working
            // directory is the test binaries' folder, which also holds PetriTool.exe.
            ProcessStartInfo info = new ProcessStartInfo("mono",
                string.Format("\"{0}\" \"{1}\" plugin:LSS p:iterations={2}", Path.Combine(dir, "PetriTool.exe"), net, iterations))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = dir
            };
            using (Process process = Process.Start(info))
            {
                // The output is read to the end before waiting, so the child cannot block on a
                // full pipe. After that, the 60 s wait only has to see the process exit.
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
            // With one transition always enabled, each of the five iterations fires t1, so its
            // count is 5.
            Assert.Contains("# Results after 5 firing: " + Environment.NewLine + "t1;5" + Environment.NewLine, output);
        }

        [Fact]
        public void CommandLine_DeadlockPrintsNoCountsAndStillExits()
        {
            int exitCode;
            string output = RunLss(TestHost.FilePath("nets", "sample.pnml"), 5, out exitCode);
            Assert.Equal(0, exitCode);
            // The sample net's single firing moves its token to p2, so nothing is enabled in
            // iteration 2. The run then prints no per-transition counts but still exits with 0.
            Assert.Contains("Deadlock occured at iteration 2.", output);
            Assert.DoesNotContain("t1;", output);
        }

        [Fact]
        public void Run_PlaceLeftAloneInAStep_AverageStillCountsIt()
        {
            // a holds 1, 0, 0 at the start and after t1 and t2; t2 leaves a alone, and the mean is 1/3
            var form = new LargeScaleStatisticsComponent.FormRunLargeScale { PetriNetToRun = TestHost.Net("testdata", "tools", "chain.pnml") };
            TestHost.Field<NumericUpDown>(form, "nudNumberOfFirings").Value = 2;
            TestHost.Click(form, "btnRun_Click");
            DataGridViewRow row = TestHost.Field<DataGridView>(form, "dgPlaceResult").Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "a");
            // The values are compared to six decimal places, since 1/3 has no exact double.
            Assert.Equal(1.0 / 3, (double)row.Cells[1].Value, 6);
        }
    }
}
