/*
 * Runs the C code generator on the two-place sample net in a temporary directory, checks the
 * arrays it writes into net.c, then compiles that file with gcc and runs the result.
 */
using System.Diagnostics;
using System.IO;
using CodeGeneratorComponent;
using Xunit;

namespace Tests
{
    public class CodeGeneratorComponentTests
    {
        [Fact]
        public void OK_SampleNet_CWritten_CompilesAndRuns()
        {
            TestHost.InTempDirectory(dir =>
            {
                // the template shipped beside the program; the generator works in the current directory
                File.Copy(TestHost.FilePath("C_V2.c.sch"), Path.Combine(dir, "C_V2.c.sch"));
                using (FormCodeGenerator form = new FormCodeGenerator())
                {
                    form.PNet = TestHost.Net("nets", "sample.pnml");
                    // OK is clicked with dialogs closed, so any message box the handler opens does
                    // not wait for a user.
                    TestHost.WithDialogsClosed(() => TestHost.Click(form, "bOK_Click"));
                }
                // Line endings are normalised before matching. M {1,0} is the token on p1, Wminus
                // {1,0} is t1's input weight from p1, and Wplus {0,1} is its output weight to p2.
                Assert.Contains("#define TRANSITIONS 1\n#define PLACES 2\nint M[] = {1,0};\nint Wminus[] = {1,0};\nint Wplus[] = {0,1};",
                    File.ReadAllText(Path.Combine(dir, "net.c")).Replace("\r\n", "\n"));

                Process gcc = Process.Start(new ProcessStartInfo("gcc", "-o net net.c") { UseShellExecute = false, WorkingDirectory = dir });
                gcc.WaitForExit();
                Assert.Equal(0, gcc.ExitCode);
                Process run = Process.Start(new ProcessStartInfo(Path.Combine(dir, "net")) { UseShellExecute = false, RedirectStandardOutput = true });
                // The expected 0 1 is the sample net's marking after t1 has moved p1's token to
                // p2, after which nothing is enabled.
                Assert.Equal("0 1", run.StandardOutput.ReadToEnd().Trim());
                run.WaitForExit();
            });
        }
    }
}
